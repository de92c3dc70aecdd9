// Stand-in for the "more games" cross-promotion ad, an ad that is not rebuilt: it only says when it is shown.
public class CustomMoreGames
{
    public static CustomMoreGames instance = new CustomMoreGames();
    public bool MoreGamesShown;

    public void ShowMoreGames()
    {
        MoreGamesShown = true;
        Console.WriteLine("More games ad shown");
    }

    public void CloseAd() => MoreGamesShown = false;
}
