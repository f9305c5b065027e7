using UnityEngine;

/// <summary>
/// What the engine would load from the game's scene file: the prefabs the code loads by path, then
/// the scene's objects with their inspector fields set, woken together once all are made.
/// </summary>
public static class GameScene
{
    public static void Build(string videoListUrl)
    {
        using (EngineHost.Assets())
        {
            MenuScreens.RegisterPrefabs();
            UIScene.RegisterPrefabs();
            RoundScene.RegisterPrefabs();
        }
        using (EngineHost.LoadScene())
        {
            GameObject round = RoundScene.Build();
            GameObject ui = UIScene.Build(videoListUrl);

            // The scene's references between the menus and the round.
            var runner = round.GetComponentInChildren<GameEndlessRunner>(true);
            var titleScreen = ui.GetComponentInChildren<TitleScreen>(true);
            runner.titleScreen = titleScreen;
            runner.djMode = round.GetComponentInChildren<DJMode>(true);
            titleScreen.gameEndlessRunner = runner;
            titleScreen.djMode = runner.djMode;
        }
    }
}
