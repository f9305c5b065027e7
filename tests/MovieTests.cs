/*
 * Drives the movie menu, video list, subtitles and toy viewer through a Game harness, which takes
 * command strings such as "call Type.Method" and "wait seconds". The tests then check the text the
 * harness reports as shown or printed, the active components and the saved PlayerPrefs. A nested
 * Server answers HTTP on a loopback port with byte bodies registered by path, so a test can hand
 * the game a CSV video list by URL; other tests write the list to a temp file and pass its path
 * instead. Shared helpers wait for the list and open the video menu through its streaming popup,
 * read the row labels, and step the language in settings. The first group of tests runs whole
 * journeys, and the second checks the rules those journeys rest on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

/// <summary>
/// The movie menu, the video list, subtitles and the toy viewer.
/// </summary>
public class MovieTests
{
    /// <summary>
    /// A small HTTP server on a free loopback port serving the files added to it.
    /// </summary>
    sealed class Server : IDisposable
    {
        /// <summary>
        /// Closed by Dispose, which ends the Serve loop.
        /// </summary>
        readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Keys are request paths without the leading slash, so "videos.csv" answers a request for
        /// "/videos.csv".
        /// </summary>
        readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
        /// <summary>
        /// Ends with a slash, so callers append a file name directly.
        /// </summary>
        public readonly string url;

        public Server()
        {
            // Binding port 0 makes the OS pick a free port; the probe only reads that number and
            // is stopped before HttpListener takes the port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(url);
            listener.Start();
            // Serving runs on a pool task, so the constructor returns as soon as the listener has
            // started.
            Task.Run(Serve);
        }

        /// <summary>
        /// A second Add for the same path replaces the earlier body.
        /// </summary>
        public void Add(string path, byte[] body)
        {
            files[path] = body;
        }

        async Task Serve()
        {
            // Close stops the listener, and the pending GetContextAsync then throws; the catch
            // returns and ends the task.
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                byte[] body;
                // AbsolutePath leaves out any query string, so "/videos.csv?x" still finds
                // "videos.csv".
                if (files.TryGetValue(context.Request.Url.AbsolutePath.TrimStart('/'), out body))
                {
                    // The status stays at its default of 200, and no content type is set.
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
                else
                {
                    // Any unregistered path gets an empty 404, which is how a server with no files
                    // leaves a list that never loads.
                    context.Response.StatusCode = 404;
                }
                // Both branches reach this Close, which sends the response and frees the
                // connection.
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }

    /// <summary>
    /// A server with a video list: a featured video, a 360 one hidden in the Netherlands, a toy
    /// video with a Dutch link and one for France only; thumbnails are served too.
    /// </summary>
    static Server VideoServer()
    {
        var server = new Server();
        string u = server.url;
        // Rows starting with "-" amend the video above them: an override swaps the URL for a
        // language or region, "hidden-region" drops it there and "single-region" shows it only
        // there. The region tests trace these rules through Dutch and French.
        server.Add("videos.csv", Encoding.UTF8.GetBytes(
            "# guid,sku,header,description,reward,new,360,video,thumb\n" +
            "intro,,Trailer 3,A night in the city.,100,1,0," + u + "intro.mp4," + u + "thumb.png\n" +
            "-override-lang,fr," + u + "intro_fr.mp4\n" +
            "tour,,Underground 360,All around the cave.,50,0,1," + u + "tour.mp4," + u + "thumb.png\n" +
            "-hidden-region,nl\n" +
            "toy,70905,The Batmobile,The toy.,50,0,0," + u + "toy.mp4," + u + "thumb.png\n" +
            "-override-region,nl," + u + "toy_nl.mp4\n" +
            "paris,,Trailer 4,For France.,50,0,0," + u + "paris.mp4," + u + "thumb.png\n" +
            "-single-region,fr\n"));
        // The start of a 64 x 36 PNG: its signature and size.
        server.Add("thumb.png", new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, 64, 0, 0, 0, 36 });
        return server;
    }

    static void OpenVideoMenu(Game game)
    {
        // The menu's video button stays dimmed until the list has loaded, so the wait must come
        // before the launch.
        game.WaitForVideoList();
        // The menu is reached from the title screen, and OK on the streaming popup opens the video
        // list.
        game.Do("call TitleScreen.LaunchMovieMenu", "call MovieMenu.LaunchVideoMenu", "call MovieMenu.MoviesPopupOKPressed");
    }

    static string[] Rows(Game game)
    {
        // Keeps everything after the first ": " of each shown line, so a line ending "Header:
        // Trailer 3" gives "Trailer 3".
        return game.Shown("Rows").Split('\n').Select(line => line.Substring(line.IndexOf(": ") + 2)).ToArray();
    }

    /// <summary>
    /// Each call steps on from the current language: from the start, one step gives the
    /// Dutch-region behaviour and two give French.
    /// </summary>
    static void NextLanguage(Game game, int times)
    {
        game.Do("call TitleScreen.LaunchSettings");
        for (int i = 0; i < times; ++i)
        {
            game.Do("call SettingsMenu.OnLanguageButtonPressed");
        }
        // Leaves settings so later title-screen calls find the title screen active.
        game.Do("call SettingsMenu.OnBackButtonPressed");
    }

    //-----------------------------------------------------------------------------------
    // The jobs

    [Fact]
    public void MovieMenuOpensBiographiesVideosAndLinks()
    {
        // With no list URL, the game uses its built-in list of three videos.
        using var game = new Game();
        game.WaitForVideoList();
        game.Do("call TitleScreen.LaunchMovieMenu");
        Assert.Contains("TicketsButton/Label: On Digital HD & Blu-ray™ now", game.Shown());
        Assert.True(game.Active<MovieMenu>().videoButtonButton.interactable);

        // Prev from the first character reaches Alfred.
        game.Do("call MovieMenu.LaunchCharacterBiographyScreen", "call CharacterBiographyScreen.PrevCharacter");
        Assert.Contains("Name: Alfred", game.Shown("CharacterBio(Clone)"));
        // Reopening the screen keeps the last character, so Alfred's fact is shown.
        game.Do("call CharacterBiographyScreen.OnBackButtonPressed", "call MovieMenu.LaunchCharacterBiographyScreen");
        Assert.Contains("Fact: He has dusted every gadget in the cave twice.", game.Shown("CharacterBio(Clone)"));
        game.Do("call CharacterBiographyScreen.NextCharacter");
        Assert.Contains("Name: Batman", game.Shown("CharacterBio(Clone)"));
        game.Do("call CharacterBiographyScreen.OnBackButtonPressed");

        game.Do("call MovieMenu.LaunchVideoMenu");
        Assert.Contains("MoviesPopup/OK/Label: OK", game.Shown("MovieMenu(Clone)"));
        game.Do("call MovieMenu.MoviesPopupOKPressed");
        Assert.Equal(new[] { "Trailer 1", "Cave Tour 360", "The Batmobile" }, Rows(game));
        // The output is read and dropped here, so the next Printed() covers only the playback.
        game.Printed();
        // Index 2 is the third row, the toy video; the wait lets playback start.
        game.Do("call VideoMenu.PlayVideo 2", "wait 1");
        Assert.Contains("play movie: https://videos.example/toy70905.mp4", game.Printed());
        // Watching a video saves a flag keyed by its guid.
        Assert.Equal(1, PlayerPrefs.GetInt("save_video_watched_toy70905"));

        game.Do("call VideoMenu.Back", "call MovieMenu.ShowTicketsPopup", "call MovieMenu.ShowMinifigPopup");
        string printed = game.Printed();
        Assert.Contains("open url: https://tickets.example/", printed);
        Assert.Contains("open url: https://minifigures.example/", printed);
        game.Do("call MovieMenu.OnBackButtonPressed");
        // Backing out removes the menu and returns to the title screen.
        Assert.DoesNotContain("MovieMenu", game.Shown());
        Assert.Contains("TitleScreen/VideosButton/Label: VIDEOS", game.Shown());
    }

    [Fact]
    public void VideoListFromServerFeaturesAndPlaysVideos()
    {
        using var server = VideoServer();
        using var game = new Game(videoListUrl: server.url + "videos.csv");
        game.WaitForVideoList();
        // The featured panel appears once the age gate is passed; the short wait lets the
        // thumbnail arrive from the server.
        game.Do("call AgeGatePopup.OnOverAgePressed", "wait 0.1");
        string shown = game.Shown("FeaturedVideo");
        Assert.Contains("Header: Trailer 3", shown);
        Assert.Contains("Body: A night in the city.", shown);
        // The texture width comes from the header of the served PNG.
        Assert.Equal(64, game.Active<TitleScreen>().featuredVideoThumbnail.sprite.texture.width);

        game.Printed();
        game.Do("call TitleScreen.OnFeaturedButtonPressed", "wait 0.5");
        Assert.Contains("play movie: " + server.url + "intro.mp4", game.Printed());
        // The featured animator is triggered once playback ends.
        Assert.Contains("Finished", game.Active<TitleScreen>().featuredVideoAnimator.triggers);

        // A 360 video plays in the 360 player, which reports back when it ends.
        OpenVideoMenu(game);
        // Row 1 is the 360 video, which opens the 360 player instead of printing a play.
        game.Do("call VideoMenu.PlayVideo 1", "wait 1");
        Assert.True(game.Active<Video360Button>() != null);
        // A 360 video counts as watched only when its player reports that it has ended, not when
        // it starts.
        Assert.Equal(0, PlayerPrefs.GetInt("save_video_watched_tour"));
        game.Do("wait 10");
        Assert.Empty(Host.ActiveComponents().OfType<Video360Button>());
        Assert.Equal(1, PlayerPrefs.GetInt("save_video_watched_tour"));
    }

    [Fact]
    public void SubtitlesShowInTheLanguageAndColourThenClear()
    {
        // The cave's 360 video, which has subtitles, and one that has none.
        string list = System.IO.Path.GetTempFileName();
        // Two 360 rows with relative URLs and "-" for the thumbnail; only the cave video has
        // subtitles.
        System.IO.File.WriteAllText(list, "cave360,,Cave,,0,0,1,cave.mp4,-\nroof360,,Roof,,0,0,1,roof.mp4,-\n");
        using var game = new Game(videoListUrl: list);
        NextLanguage(game, 2);
        OpenVideoMenu(game);
        game.Do("call VideoMenu.PlayVideo 0", "wait 1");
        Assert.Equal("UI/Video360/Subtitle: Bienvenue dans la grotte.", game.Shown("Subtitle"));
        // About five seconds in, the second line shows in its own colour.
        game.Do("wait 4");
        Assert.Equal("UI/Video360/Subtitle: Regardez en haut !", game.Shown("Subtitle"));
        Assert.Equal(new Color(1f, 1f, 0f, 1f), Subtitles.CurrentDisplayColour());
        // At about 9.5 seconds the last line has ended and the text is empty.
        game.Do("wait 4.5");
        Assert.Equal("UI/Video360/Subtitle: ", game.Shown("Subtitle"));

        // Closed in the middle of a line, the next video has none of it.
        game.Do("wait 1", "call VideoMenu.PlayVideo 0", "wait 1", "call Video360Button.Close", "call VideoMenu.PlayVideo 1", "wait 1");
        Assert.Equal("UI/Video360/Subtitle: ", game.Shown("Subtitle"));
    }

    [Fact]
    public void ToyViewerOpensBoxesShowsModelsAndImages()
    {
        using var game = new Game();
        game.Do("call TitleScreen.LaunchToyViewer");
        Assert.Contains("AgePopup/Continue/Label: OK", game.Shown("ToyViewer(Clone)"));
        game.Do("call ToyViewer.AgeGateContinuePressed");
        Assert.DoesNotContain("AgePopup", game.Shown());

        // Two images, toggled.
        game.Do("call ToyViewerCarouselItem#3.OnToyCarouselItemSelected");
        Assert.Contains("Info/BoxName: Robin\nUI/ToyViewer(Clone)/Info/BoxUniverse: Gotham City\nUI/ToyViewer(Clone)/Info/BoxType: Minifigure",
                        game.Shown("ToyViewer(Clone)"));
        Assert.Contains("ModelInfo/SkuNumber: 10003", game.Shown("ToyViewer(Clone)"));
        ToyViewer viewer = game.Active<ToyViewer>();
        // Spawning is called directly, as the box-open animation's event would call it.
        game.Do("call ToyViewer.StartBoxOpenAnimation", "call ToyViewerAnimationResponder.SpawnModel");
        Assert.True(viewer.model2DDoubleImageSpriteHolderA.gameObject.activeInHierarchy);
        Assert.Equal("Robin_Back", viewer.model2DDoubleImageSpriteHolderB.sprite.name);
        // Toggling swaps which of the two image holders is active.
        game.Do("call ToyViewer.ToggleModel2DDoubleImage");
        Assert.True(viewer.model2DDoubleImageSpriteHolderB.gameObject.activeInHierarchy);
        Assert.False(viewer.model2DDoubleImageSpriteHolderA.gameObject.activeInHierarchy);

        // A model, shown once the box-open animation spawns it, orbited by dragging.
        game.Do("call ToyViewer.OnReturnToBoxSelection", "call ToyViewerCarouselItem#1.OnToyCarouselItemSelected", "call ToyViewer.StartBoxOpenAnimation");
        // The model is created under the holder as soon as the box starts to open, before it is
        // spawned.
        Assert.Equal("Batmobile(Clone)", viewer.modelHolder.transform.GetChild(0).name);
        Assert.Equal("Open", viewer.itemAnimator.currentState);
        game.Do("call ToyViewerAnimationResponder.SpawnModel", "wait 1");
        Transform camera = LegoBatmanUI.GetModelViewerRotatingCamera().transform;
        Vector3 before = camera.position;
        game.Do("swipe left");
        Assert.True(Vector3.Distance(before, camera.position) > 1f);
        // A second finger drags while the first rests, then goes on once the first lifts.
        before = camera.position;
        var centre = new Vector2(540f, 960f);
        // Finger 0 rests while finger 1 starts at the same point.
        EngineHost.SetInput(new[] { new Touch { fingerId = 0, position = centre, phase = TouchPhase.Stationary },
                                    new Touch { fingerId = 1, position = centre, phase = TouchPhase.Began } }, null);
        game.host.Frames(1);
        // Finger 0 is absent from this frame, so it has lifted, and finger 1 moves 100 px right;
        // the orbit must keep following finger 1.
        EngineHost.SetInput(new[] { new Touch { fingerId = 1, position = centre + new Vector2(100f, 0f), phase = TouchPhase.Moved } }, null);
        game.host.Frames(1);
        Assert.True(Vector3.Distance(before, camera.position) > 1f);

        game.Do("call ToyViewer.OnReturnToBoxSelection", "call ToyViewer.ReturnToTitle");
        // A destroyed Unity object compares equal to null, so returning to the title destroyed the
        // viewer.
        Assert.True(viewer == null);
        Assert.Contains("TitleScreen/ToysButton/Label: TOYS", game.Shown());
    }

    //-----------------------------------------------------------------------------------
    // The rules they rest on

    [Fact]
    public void VideoButtonIsDimmedOfflineOrBeforeTheListLoads()
    {
        // A list that nothing serves never loads.
        using (var server = new Server())
        using (var game = new Game(videoListUrl: server.url + "videos.csv"))
        {
            game.Do("call TitleScreen.LaunchMovieMenu");
            MovieMenu menu = game.Active<MovieMenu>();
            Assert.False(menu.videoButtonButton.interactable);
            // The dimmed button is also faded to 0.3 alpha.
            Assert.Equal(0.3f, menu.videoButtonCanvasGroup.alpha);
        }
        using (var game = new Game())
        {
            // The built-in list is ready without waiting, so the button is live at once.
            game.Do("call TitleScreen.LaunchMovieMenu");
            MovieMenu menu = game.Active<MovieMenu>();
            Assert.True(menu.videoButtonButton.interactable);
            Assert.Equal(1f, menu.videoButtonCanvasGroup.alpha);
        }
        using (var game = new Game(offline: true))
        {
            // Even after the wait, the offline game leaves the button disabled.
            game.WaitForVideoList();
            game.Do("call TitleScreen.LaunchMovieMenu");
            Assert.False(game.Active<MovieMenu>().videoButtonButton.interactable);
        }
    }

    [Fact]
    public void StreamingConsentIsAskedOnceAndCancelKeepsTheMenu()
    {
        using var game = new Game();
        game.WaitForVideoList();
        // Cancel closes the popup without opening the video menu.
        game.Do("call TitleScreen.LaunchMovieMenu", "call MovieMenu.LaunchVideoMenu", "call MovieMenu.MoviesPopupCancelPressed");
        Assert.DoesNotContain("MoviesPopup", game.Shown());
        Assert.Empty(Host.ActiveComponents().OfType<VideoMenu>());
        // After one OK, a later launch skips the popup and opens the menu directly.
        game.Do("call MovieMenu.LaunchVideoMenu", "call MovieMenu.MoviesPopupOKPressed", "call VideoMenu.Back", "call MovieMenu.LaunchVideoMenu");
        Assert.DoesNotContain("MoviesPopup", game.Shown());
        // The relaunch opens exactly one video menu.
        Assert.Single(Host.ActiveComponents().OfType<VideoMenu>());
    }

    [Fact]
    public void RegionRowsPickTheVideosAndLinksOfTheLanguage()
    {
        using var server = VideoServer();
        using var game = new Game(videoListUrl: server.url + "videos.csv");
        OpenVideoMenu(game);
        // In the default language the France-only video is left out.
        Assert.Equal(new[] { "Trailer 3", "Underground 360", "The Batmobile" }, Rows(game));

        game.Do("call VideoMenu.Back", "call MovieMenu.OnBackButtonPressed");
        NextLanguage(game, 1);
        OpenVideoMenu(game);
        // In the Dutch region the hidden 360 video drops out.
        Assert.Equal(new[] { "Trailer 3", " Batmobile" }, Rows(game));
        game.Printed();
        game.Do("call VideoMenu.PlayVideo 1", "wait 0.5");
        // The Dutch override replaces the toy's URL.
        Assert.Contains("play movie: " + server.url + "toy_nl.mp4", game.Printed());

        game.Do("call VideoMenu.Back", "call MovieMenu.OnBackButtonPressed");
        NextLanguage(game, 1);
        OpenVideoMenu(game);
        // In French the France-only video appears, and the intro row takes its language override.
        Assert.Equal(new[] { "Bande-annonce 3", "Bande-annonce 4", "Underground 360", "The Batmobile" }, Rows(game));
        game.Do("call VideoMenu.PlayVideo 0", "wait 0.5");
        Assert.Contains("play movie: " + server.url + "intro_fr.mp4", game.Printed());
    }

    [Fact]
    public void FeaturedVideoIsListedFirst()
    {
        string list = System.IO.Path.GetTempFileName();
        // None of the rows are flagged, and they are not in alphabetical order.
        System.IO.File.WriteAllText(list, "zoo,,Zoo,,0,0,0,zoo.mp4,-\nark,,Ark,,0,0,0,ark.mp4,-\nbay,,Bay,,0,0,0,bay.mp4,-\ncat,,Cat,,0,0,0,cat.mp4,-\n");
        using var game = new Game(videoListUrl: list);
        OpenVideoMenu(game);
        // The file order is kept: Zoo stays first instead of sorting after Ark.
        Assert.Equal(new[] { "Zoo", "Ark", "Bay", "Cat" }, Rows(game));
    }

    [Fact]
    public void RemoteVideoWithoutInternetShowsThePopup()
    {
        using var game = new Game(offline: true);
        OpenVideoMenu(game);
        game.Printed();
        // A remote video played offline shows the internet popup and never reaches the player.
        game.Do("call VideoMenu.PlayVideo 0");
        Assert.Contains("PopupInternet", game.Shown());
        Assert.DoesNotContain("play movie", game.Printed());
    }

    [Fact]
    public void ToyViewerAgeGateIsSavedAndCloseReturnsToTitle()
    {
        using var game = new Game();
        // Closing the age gate tears the viewer down instead of leaving it open.
        game.Do("call TitleScreen.LaunchToyViewer", "call ToyViewer.AgeGateClosePressed");
        Assert.Empty(Host.ActiveComponents().OfType<ToyViewer>());
        Assert.Contains("TitleScreen/ToysButton/Label: TOYS", game.Shown());
        // Continue is remembered, so the next launch opens without the gate.
        game.Do("call TitleScreen.LaunchToyViewer", "call ToyViewer.AgeGateContinuePressed", "call ToyViewer.ReturnToTitle", "call TitleScreen.LaunchToyViewer");
        Assert.DoesNotContain("AgePopup", game.Shown());
    }

    [Fact]
    public void MoreInfoPopupLocksTheCamera()
    {
        using var game = new Game();
        game.Do("call TitleScreen.LaunchToyViewer", "call ToyViewer.AgeGateContinuePressed", "call ToyViewer.StartBoxOpenAnimation",
                "call ToyViewerAnimationResponder.SpawnModel", "wait 1", "call ToyViewer.MoreInfoPopupTriggered");
        Assert.Contains("ModelInfo/MoreInfoHeader: Batmobile", game.Shown());
        Transform camera = LegoBatmanUI.GetModelViewerRotatingCamera().transform;
        Vector3 before = camera.position;
        game.Do("swipe right");
        // While the info popup is open, a swipe leaves the camera where it was.
        Assert.Equal(before, camera.position);
        game.Do("call ToyViewer.MoreInfoPopupClosed", "swipe right");
        // Closing the popup makes swipes orbit the camera again.
        Assert.NotEqual(before, camera.position);
    }
}
