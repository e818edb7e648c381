using System;

public class TokenGenerator {

    // The session token sent with every request; a login makes it the account's.
    public static string token = string.Empty;

    public static void CreateToken()
    {
        token = Guid.NewGuid().ToString("N");
    }
}
