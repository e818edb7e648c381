public class URLData {

    // The game server's address; every URL lies under it (loopback by default).
    public static string serverAddress = "http://127.0.0.1:5080/";

    private static string[] urls = { "stats.php", "lobby.php", "chat.php", "set.php", "get.php", "upload.php", "images/", "notification.php", "league.php" };

    public static string GetURL(int index)
    {
        return serverAddress + urls[index];
    }
}
