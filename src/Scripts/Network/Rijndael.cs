using System;
using System.Security.Cryptography;
using System.Text;

public class Rijndael {

    // Shared with the game server, which reads the ids with the same key.
    private static string key = "bblm-basketball-league-rijndael!";
    private static string iv = "bblm-rijndael-iv";

    public static string Encrypt(string text)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = Encoding.UTF8.GetBytes(key);
            aes.IV = Encoding.UTF8.GetBytes(iv);
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(bytes, 0, bytes.Length));
        }
    }
}
