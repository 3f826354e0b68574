/*
 * System tests that boot the game inside a test host and drive it frame by frame, checking saving,
 * sound, ads, effects, localisation, screen and input helpers, sharing, server time and object
 * pools. Each test starts from Boot (or Host.Start for the splash), then advances time with
 * Host.Step or Host.Wait and observes scene objects through Find, Scenes and the recording fakes
 * Plugins, IronSource and GUI.Drawn. Reboot restarts the game over the same data path, so state
 * written by SaveManager.Save survives into the next boot. The nested Ball and TestPooler types,
 * and the small helpers, only set up fixtures for these checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Example;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityGame.App.Effect;
using UnityGame.App.Manager;
using UnityGame.App.Presenter;
using UnityGame.Core.Effect;
using UnityGame.Utility;
using Xunit;
using Ad = UnityGame.Ad;

namespace Tests
{
    public class SystemTests : GameTest
    {
        /// <summary>
        /// Minimal pooled object: Activate stores the value handed out by the pooler, and Finish
        /// pushes on the stream the pool watches, which deactivates the ball and returns it to the
        /// pool.
        /// </summary>
        public class Ball : MonoBehaviour, IPoolObject<int>
        {
            private readonly Subject<Unit> _Finish = new Subject<Unit>();
            public int Value;

            public IObservable<Unit> OnFinishStream() => _Finish;

            public void Activate(int param) => Value = param;

            public void Finish() => _Finish.OnNext(Unit.Default);
        }

        /// <summary>
        /// Pooler whose prefab is a public field, so a test can assign it by name through Place
        /// before Awake runs.
        /// </summary>
        public class TestPooler<T> : Pooler<T, int> where T : Component
        {
            public GameObject Prefab;

            protected override GameObject GetPrefab() => Prefab;
        }

        /// <summary>
        /// Adds a component with its fields set before Awake, as a scene load does.
        /// </summary>
        private static T Place<T>(GameObject go, params object[] fields) where T : Component
        {
            // Unity calls Awake when an inactive object becomes active, so the fields passed in
            // are already set when the component wakes, just as for components loaded with a
            // scene.
            go.SetActive(false);
            var c = Scenes.Add<T>(go, fields);
            go.SetActive(true);
            return c;
        }

        private static GameObject Ui(string name, float w = 100f, float h = 100f)
        {
            // Builds a UI object with no parent at the origin, 100 by 100 unless given, which
            // gives text fitting and UV scaling known sizes to measure.
            return Scenes.Ui(name, null, 0f, 0f, w, h);
        }

        /// <summary>
        /// Reads the Text under a popup button, which is how the review tests check the button
        /// captions.
        /// </summary>
        private static string Label(string button) => Find(button).GetComponentInChildren<Text>().text;

        /// <summary>
        /// The BGM source is taken as the first AudioSource on the sound manager, and the mute
        /// checks cover all of them.
        /// </summary>
        private static AudioSource[] Sources() => SoundManager.Instance.GetComponents<AudioSource>();

        /// <summary>
        /// Binding to port 0 lets the OS pick an unused loopback port, and stopping the listener
        /// frees it. The server test then listens on that port, and the failure test sends its
        /// request to a port where nothing listens.
        /// </summary>
        private static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        // Encrypted round trip across a restart; new save has a Guid and stage 1; missing stages are added.
        [Fact]
        public void SaveRoundTripsEncryptedAcrossARestart()
        {
            Boot();
            var save = SaveManager.Instance;
            var guid = save.Game.Guid;
            // A new save fills in a parsable Guid and releases stage 1.
            Assert.True(Guid.TryParse(guid, out _));
            Assert.True(save.GetStageData(1).IsRelease);
            var count = save.Game.Stages.Count;
            // Asking for stage 9, which the new save lacks, adds it, so the stage list grows by
            // exactly one.
            save.GetStageData(9).Star = 2;
            save.Config.IsTutorial = true;
            Assert.Equal(count + 1, save.Game.Stages.Count);
            save.Save();
            var bytes = File.ReadAllBytes(Path.Combine(DataPath, "save.dat"));
            // The file length must be a whole number of 16-byte blocks, as output from a padded
            // block cipher is, and the Guid text must not appear in it as plain UTF-8.
            Assert.Equal(0, bytes.Length % 16);
            Assert.DoesNotContain(guid, Encoding.UTF8.GetString(bytes));

            // After a restart the same Guid, star count and tutorial flag must come back, and the
            // game must still reach the Top screen.
            Reboot();
            save = SaveManager.Instance;
            Assert.Equal(guid, save.Game.Guid);
            Assert.Equal(2, save.GetStageData(9).Star);
            Assert.True(save.Config.IsTutorial);
            Assert.NotNull(Find("Top"));
        }

        // A save file that does not decrypt gives the defaults (first boot), with Guid and stage 1 filled.
        [Fact]
        public void SaveThatDoesNotDecryptGivesTheDefaults()
        {
            Directory.CreateDirectory(DataPath);
            // Plain JSON is written where encrypted data is expected. Since it does not decrypt,
            // the save must fall back to defaults: the game boots to its first screen, and the
            // Guid "kept" is replaced by a new parsable one.
            File.WriteAllText(Path.Combine(DataPath, "save.dat"), "{\"Config\":{\"IsFirstBoot\":true},\"Game\":{\"Guid\":\"kept\"}}");
            Boot();
            var save = SaveManager.Instance;
            Assert.NotNull(Find("Stage1"));
            Assert.True(Guid.TryParse(save.Game.Guid, out _));
            Assert.True(save.GetStageData(1).IsRelease);
            // Failed decryption must not log errors through the host.
            Assert.Empty(Host.Errors);
        }

        // PlayBgm starts the BGM a frame after enable; stop, pause for an ad, SE by index, saved mutes, SwitchUI.
        [Fact]
        public void SoundPlaysStopsMutesAndSwitches()
        {
            Boot();
            var sound = SoundManager.Instance;
            var bgm = Sources()[0];
            Assert.True(bgm.isPlaying);
            Assert.Equal("Main", bgm.clip.name);
            // Stopping with a fade time of 0 stops the source at once, without waiting a frame.
            sound.StopBgm(SoundManager.Bgm.Main, 0f);
            Assert.False(bgm.isPlaying);
            // PlayBgm starts the music one frame after it is added, so the source is still silent
            // until Host.Step.
            Scenes.Add<PlayBgm>(Scenes.Obj("Bgm2"), "_Bgm", SoundManager.Bgm.Main);
            Assert.False(bgm.isPlaying);
            Host.Step();
            Assert.True(bgm.isPlaying);

            bool? during = null;
            // The handler records whether BGM was playing while the interstitial was open. The
            // music must be paused during the ad and playing again once Show returns.
            IronSourceEvents.onInterstitialAdOpenedEvent += () => during = bgm.isPlaying;
            Ad.AdInterstitial.Show();
            Assert.False(during);
            Assert.True(bgm.isPlaying);

            // Each PlaySe call returns a handle, and handles differ even across sound types.
            // Stopping Decide by its handle must leave the Cancel play untouched.
            var i = sound.PlaySe(SoundManager.Se.Decide);
            var j = sound.PlaySe(SoundManager.Se.Cancel);
            Assert.NotEqual(i, j);
            Assert.True(sound.IsPlayingSe(SoundManager.Se.Decide, i));
            sound.StopSe(SoundManager.Se.Decide, i);
            Assert.False(sound.IsPlayingSe(SoundManager.Se.Decide, i));
            Assert.True(sound.IsPlayingSe(SoundManager.Se.Cancel, j));

            Assert.DoesNotContain(Sources(), x => x.mute);
            // Both mutes are saved and followed by a reboot, so the check shows the mute flags are
            // applied from the saved config at start-up, to every source.
            SaveManager.Instance.Config.IsSe = false;
            SaveManager.Instance.Config.IsBgm = false;
            SaveManager.Instance.Save();
            Reboot();
            Assert.All(Sources(), x => Assert.True(x.mute));

            var go = Ui("Switch");
            go.AddComponent<Image>();
            Sprite on = Scenes.Blank("On"), off = Scenes.Blank("Off");
            // SwitchUI is wired with its button and its two sprites. The first click turns it on
            // and shows the on sprite; the second click, after a 0.2 s wait, turns it off and
            // shows the off sprite.
            var sw = Scenes.Add<SwitchUI>(go, "_Btn", go.AddComponent<Button>(), "_SpriteOn", on, "_SpriteOff", off);
            var state = false;
            sw.OnStream().Subscribe(x => state = x);
            Host.Step();
            Assert.True(Host.Click("Switch"));
            Assert.True(state);
            Assert.Same(on, go.GetComponent<Image>().sprite);
            Host.Wait(0.2f);
            Host.Click("Switch");
            Assert.False(state);
            Assert.Same(off, go.GetComponent<Image>().sprite);
        }

        // Review prompt (two then one or two buttons, texts from the table) to the store or the thanks popup; rectangle hidden meanwhile.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ReviewLeadsToTheStoreOrTheThanksPopup(bool yes)
        {
            Boot();
            // A rectangle ad is shown first so the test can check that the review popups hide it,
            // which GUI.Drawn shows as empty, and that it is drawn again once the flow ends.
            Ad.AdRectangle.Show();
            Scenes.Obj("Review").AddComponent<Review>();
            Host.Wait(0.5f);
            Assert.Empty(GUI.Drawn);
            Assert.Equal("このゲームを楽しんでいますか？", Find<Text>("Message").text);
            Assert.Equal("いいえ", Label("PopupLeft"));
            Assert.Equal("はい", Label("PopupRight"));
            // The first prompt has only the left and right buttons, with no centre button.
            Assert.Null(Find("PopupCenter"));
            Assert.True(Host.Click(yes ? "PopupRight" : "PopupLeft"));
            Host.Wait(0.5f);
            // Answering yes leads to a second prompt with a later button and a right button.
            // Answering no leads to a thanks message with a single centre OK button.
            Assert.Equal(yes ? "よろしければレビューをお願いします！" : "ご意見ありがとうございます。", Find<Text>("Message").text);
            Assert.Equal(yes ? "あとで" : "OK", Label(yes ? "PopupLeft" : "PopupCenter"));
            Assert.Equal(yes, Find("PopupRight") != null);
            Assert.Empty(GUI.Drawn);
            Assert.True(Host.Click(yes ? "PopupRight" : "PopupCenter"));
            Host.Wait(0.5f);
            // A store review page is opened only on the yes path, and the rectangle ad is shown
            // again on both paths.
            Assert.Equal(yes ? new[] { "YOUR_APP_STORE_ID" } : new string[0], Plugins.ReviewPages);
            Assert.Single(GUI.Drawn);
            // The finished popup stays in the scene but no longer blocks raycasts, so it does not
            // catch later clicks.
            Assert.False(Find<CanvasGroup>("MessagePopup(Clone)").blocksRaycasts);
            Assert.Empty(Host.Errors);
        }

        // One slot, show/hide once, placeholder place, interstitial ready or reload, rewarded only when rewarded, SDK once.
        [Fact]
        public void AdsShareOneSlotAndCallBackOnlyWhenRewarded()
        {
            // The screen is set before Boot so the ad positions are worked out from 1080 by 2400.
            Host.SetScreen(1080, 2400);
            Boot();
            // A second ad component is added; the SDK must still be initialised only once, and the
            // duplicate object must be destroyed.
            Scenes.Obj("AdIronSource2").AddComponent<Ad.IS.AdIronSource>();
            Host.Step();
            Assert.Equal(1, IronSource.InitCount);
            Assert.Null(Find("AdIronSource2"));

            IronSource.Calls.Clear();
            Ad.AdBanner.Show();
            Ad.AdBanner.Show();
            Host.Step();
            // The banner is centred, (1080 - 320) / 2 = 380, and sits 2400 - 2316 - 50 = 34 pixels
            // above the bottom edge. The rectangle at 224 leaves the same gap: 2400 - 2116 - 250 =
            // 34, with x = (1080 - 300) / 2 = 390.
            Assert.Equal(new Rect(380f, 2316f, 320f, 50f), GUI.Drawn.Single().rect);
            Ad.AdBanner.Hide();
            Ad.AdBanner.Hide();
            Host.Step();
            Assert.Empty(GUI.Drawn);
            // Double Show and double Hide each reach the SDK once: one load, one display and one
            // hide in order.
            Assert.Equal(new[] { "destroyBanner", "loadBanner:BANNER:BOTTOM", "displayBanner", "hideBanner" }, IronSource.Calls);
            IronSource.Calls.Clear();
            Ad.AdRectangle.Show();
            Host.Step();
            // Switching to the rectangle destroys the banner first, loads the rectangle size, then
            // hides and displays again.
            Assert.Equal(new[] { "destroyBanner", "loadBanner:RECTANGLE:BOTTOM", "hideBanner", "displayBanner" }, IronSource.Calls);
            Assert.Equal(new Rect(390f, 2116f, 300f, 250f), GUI.Drawn.Single().rect);
            Ad.AdBanner.Show();
            Ad.AdRectangle.Show();
            Host.Step();
            // While the rectangle holds the single slot, a banner Show leaves the drawn ad
            // unchanged.
            Assert.Equal(new Rect(390f, 2116f, 300f, 250f), GUI.Drawn.Single().rect);
            Ad.AdBanner.Show();
            Ad.AdBanner.Load();
            Ad.AdBanner.Show();
            Assert.True(IronSource.BannerShown);
            // Reflection reads the delegate behind the banner-loaded event. After the repeated
            // Show and Load calls it must still hold one handler, so handlers are not added twice.
            var loaded = (Delegate)typeof(IronSourceEvents).GetField(nameof(IronSourceEvents.onBannerAdLoadedEvent), BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            Assert.Single(loaded.GetInvocationList());

            IronSource.Calls.Clear();
            Ad.AdInterstitial.Show();
            // When an interstitial is ready it is shown and the next one is loaded. When it is not
            // ready, only a load is made.
            Assert.Equal(new[] { "isInterstitialReady", "showInterstitial", "loadInterstitial" }, IronSource.Calls);
            typeof(IronSource).GetProperty(nameof(IronSource.InterstitialReady)).SetValue(null, false);
            IronSource.Calls.Clear();
            Ad.AdInterstitial.Show();
            Assert.Equal(new[] { "isInterstitialReady", "loadInterstitial" }, IronSource.Calls);

            var bgm = Sources()[0];
            bool? during = null;
            IronSourceEvents.onRewardedVideoAdOpenedEvent += () => during = bgm.isPlaying;
            IronSource.SetRewardedVideoAvailable(true);
            var rewards = 0;
            // The callback runs once for a rewarded video, and BGM is paused only while the video
            // is open. With RewardNextVideo off, a second Show leaves the count at 1.
            Ad.AdVideo.Show(() => rewards++);
            Assert.Equal(1, rewards);
            Assert.False(during);
            Assert.True(bgm.isPlaying);
            IronSource.RewardNextVideo = false;
            Ad.AdVideo.Show(() => rewards++);
            Assert.Equal(1, rewards);

            // With the Admob rectangle component present, a rectangle Show must make no IronSource
            // calls.
            Scenes.Obj("Admob").AddComponent<Ad.Admob.AdRectangle>();
            Host.Step();
            IronSource.Calls.Clear();
            Ad.AdRectangle.Show();
            Assert.Empty(IronSource.Calls);
        }

        // Pooled effects by type at a place, back when finished and reused; Shiny and ShinyUI pack shine values every frame.
        [Fact]
        public void EffectsComeFromPoolsAndShineIsPacked()
        {
            Boot();
            var manager = EffectManager.Instance;
            EffectBase[] All() => manager.gameObject.GetComponentsInChildren<EffectBase>(true);
            // The manager preloads inactive effects: one group of 2 and one of 3, five objects in
            // all.
            Assert.Equal(new[] { 2, 3 }, All().GroupBy(x => x.name).Select(x => x.Count()));
            Assert.DoesNotContain(All(), x => x.gameObject.activeSelf);
            manager.Activate(EffectType.Split, new Vector3(1f, 2f, 0f), Quaternion.identity);
            var fx = All().Single(x => x.gameObject.activeSelf);
            Assert.Equal("SplitEffect(Clone)", fx.name);
            Assert.Equal(new Vector3(1f, 2f, 0f), fx.transform.position);
            // After 0.6 s the split effect has finished and gone back inactive to its pool.
            Host.Wait(0.6f);
            Assert.False(fx.gameObject.activeSelf);
            manager.Activate(EffectType.Split, Vector3.zero, Quaternion.identity);
            manager.Activate(EffectType.Split, Vector3.zero, Quaternion.identity);
            // The first of the next two activations reuses the same object, and both are served
            // from the preloaded objects, so the total stays at 5.
            Assert.True(fx.gameObject.activeSelf);
            Assert.Equal(5, All().Length);

            var shiny = Scenes.Obj("Shiny");
            shiny.AddComponent<MeshRenderer>();
            var filter = shiny.AddComponent<MeshFilter>();
            Scenes.Add<Shiny>(shiny, "_MainTex", Scenes.Blank("Shine"));
            var ui = Ui("ShinyUI");
            var image = ui.AddComponent<Image>();
            ui.AddComponent<ShinyUI>();
            // After 30 frames the packed shine values are compared as exact floats. The mesh's uv2
            // and the UI vertices' uv1 must carry the same y value, and one more frame moves that
            // y from 16773120 + 2047 to 16773120 + 2115, a step of 68.
            Host.Step(30);
            var uv2 = filter.sharedMesh.uv2;
            Assert.Equal(new[] { 16555969f, 16555969f, 16555968f, 16555968f }, uv2.Select(x => x.x));
            Assert.Equal(16773120f + 2047f, uv2[0].y);
            Assert.Equal(new[] { 16555968f, 16556031f }, image.Vertices.Take(2).Select(x => x.uv1.x));
            Assert.Equal(16773120f + 2047f, image.Vertices[0].uv1.y);
            Host.Step();
            Assert.Equal(16773120f + 2115f, filter.sharedMesh.uv2[0].y);
            Assert.Equal(16773120f + 2115f, image.Vertices[0].uv1.y);
        }

        // Japanese texts from the table, the _ja image, the loaded font, and a text box fitted and shrunk under its limit.
        [Fact]
        public void TextsImagesAndFontsFollowTheLanguage()
        {
            Boot();
            var msg = Ui("Msg");
            var text = msg.AddComponent<Text>();
            // The text comes from the table by the key Review3, and FontSetter swaps in the loaded
            // font.
            Scenes.Add<TextSetter>(msg, "_VariableName", "Review3");
            msg.AddComponent<FontSetter>();
            var ja = Scenes.Blank("ja");
            var image = Ui("Img").AddComponent<Image>();
            // ImageSetter must pick the _ja sprite, so the game runs in Japanese.
            Place<ImageSetter>(image.gameObject, "_Sprite_ja", ja, "_Sprite_en", Scenes.Blank("en"));
            var fit = Ui("Fit");
            var label = fit.AddComponent<Text>();
            label.text = "AB";
            label.fontSize = 20;
            // The expected sizes match a width of 0.6 × font size per character and a height of
            // 1.2 × font size. "AB" at 20 gives 2 × 12 = 24 by 24, so the box is fitted to its
            // text.
            Scenes.Add<TextAdjuster>(fit, "_IsLimitWidth", true, "_LimitWidth", 100f);
            var wide = Ui("Wide").AddComponent<Text>();
            wide.text = "ABCDEFGHIJ";
            wide.fontSize = 20;
            Scenes.Add<TextAdjuster>(wide.gameObject, "_IsLimitWidth", true, "_LimitWidth", 100f);
            Host.Step();
            // Ten characters at size 20 need 120, which is over the limit of 100. At 17 they need
            // 102, still over; at 16 they need 96, which fits, so the font shrinks to 16.
            Assert.Equal(16, wide.fontSize);
            Assert.Equal("ご意見ありがとうございます。", text.text);
            Assert.Equal("GameFont", text.font.name);
            Assert.Same(ja, image.sprite);
            Assert.Equal(new Vector2(24f, 24f), ((RectTransform)fit.transform).sizeDelta);
            label.text = "ABCDEFGHIJ";
            Host.Step();
            Assert.Equal(16, label.fontSize);
            var size = ((RectTransform)fit.transform).sizeDelta;
            // Changing the text re-fits the box on the next frame: 10 × 0.6 × 16 = 96 wide and 1.2
            // × 16 = 19.2 high.
            Assert.Equal(96f, size.x, 3);
            Assert.Equal(19.2f, size.y, 3);
        }

        // Splash fade, kept managers, frame rate, screen figures, forwarded clicks, input lock, drag threshold, UV scrolling, prefabs placed.
        [Fact]
        public void ScreenAndInputUtilitiesWork()
        {
            // The frame rate is cleared first so the check at 353 shows the game sets it to 60
            // itself.
            Application.targetFrameRate = -1;
            Host.SetScreen(1280, 2560);
            Host.Start();
            Host.Step();
            var splash = Find<Image>("SplashImage");
            Assert.Equal(1f, splash.color.a);
            // Partway through the fade the splash alpha must be between fully on and fully off.
            // After a further second the splash is gone and stage 1 has loaded.
            Host.Wait(0.25f);
            Assert.InRange(splash.color.a, 0.1f, 0.9f);
            Host.Wait(1f);
            Assert.Null(Find("Splash"));
            Assert.NotNull(Find("Stage1"));
            // The managers survive scene loads by living in the DontDestroyOnLoad scene.
            Assert.Equal("DontDestroyOnLoad", Find("Managers").scene.name);
            Assert.Equal(60, Application.targetFrameRate);
            Assert.Equal(1280, UnityGame.Utility.Resolution.DefaultWidth);
            Assert.Equal(200, ScreenUtility.ScalingWidth(100));
            Assert.Equal(2560, ScreenUtility.ScalingHeight(1136));
            // The expected figures match a base size of 640 by 1136. Width 100 × 1280 / 640 = 200,
            // height 1136 × 2560 / 1136 = 2560, and the aspect (1280 / 2560) / (640 / 1136) =
            // 0.8875.
            Assert.Equal(0.8875f, ScreenUtility.ScalingAspect(), 4);
            Assert.True(ScreenUtility.IsVerticallyLong());

            var clicks = 0;
            var target = Scenes.Obj("Target").AddComponent<Button>();
            target.onClick.AddListener(() => clicks++);
            var hit = Scenes.Obj("Hit").AddComponent<ButtonRaycaster>();
            hit.TargetButton = target;
            // A click on the raycaster object is forwarded to the target button. While the event
            // system is locked, clicks are refused and the activity indicator is shown, so two
            // clicks are counted out of three.
            Assert.True(Host.Click(hit.gameObject));
            EventSystemController.SetLock(true);
            Assert.True(Handheld.IsActivityIndicatorShown);
            Assert.False(Host.Click(hit.gameObject));
            EventSystemController.SetLock(false);
            Assert.False(Handheld.IsActivityIndicatorShown);
            Assert.True(Host.Click(hit.gameObject));
            Assert.Equal(2, clicks);
            EventSystemController.SetDragThreshold(30);
            Assert.Equal(30, EventSystem.current.pixelDragThreshold);
            EventSystemController.SetDragThreshold();
            // Calling SetDragThreshold with no argument restores 10.
            Assert.Equal(10, EventSystem.current.pixelDragThreshold);

            var quad = Scenes.Obj("Quad");
            var renderer = quad.AddComponent<MeshRenderer>();
            Scenes.Add<ScrollUV>(quad, "_Speed", new Vector2(0.6f, 0f));
            var raw = Ui("Raw", 512f, 256f).AddComponent<RawImage>();
            raw.texture = new Texture2D(256, 256);
            Scenes.Add<ScrollUVCanvas>(raw.gameObject, "_Speed", new Vector2(0f, 0.75f));
            GameObject prefab = null;
            Host.Prefabs(() => prefab = new GameObject("Thing"));
            Place<PrefabSetter>(Scenes.Obj("Setter"), "_Lists", new List<GameObject> { prefab });
            Host.Wait(2f);
            // Over 2 s, a speed of 0.6 moves the offset by 1.2, which is checked as 0.2. A speed
            // of 0.75 gives 1.5, checked as 0.5.
            Assert.Equal(0.2f, renderer.material.GetTextureOffset("_MainTex").x, 3);
            Assert.Equal(0.5f, raw.uvRect.y, 3);
            // The UV rect is scaled to the image over its texture: 512 / 256 = 2 wide and 256 /
            // 256 = 1 high.
            Assert.Equal((2f, 1f), (raw.uvRect.width, raw.uvRect.height));
            // PrefabSetter instantiates each prefab in its list into the scene.
            Assert.NotNull(Find("Thing(Clone)"));
        }

        // Reminder on pause, cancelled on resume; text, image and screenshot shares and picture save reach the device.
        [Fact]
        public void RemindersAndSharesReachTheDevice()
        {
            Boot();
            // Pausing schedules a reminder under id 1, and resuming clears all pending
            // notifications.
            Host.Pause(true);
            Assert.Equal("ナイフが待っています！遊びに来てね", Plugins.PendingNotifications[1].Message);
            Host.Pause(false);
            Assert.Empty(Plugins.PendingNotifications);

            var go = Ui("ShareButton");
            go.AddComponent<Image>();
            go.AddComponent<Button>();
            var shot = Ui("Shot").AddComponent<Image>();
            var share = Scenes.Add<Share>(go, "_SpriteShare", Scenes.Blank("Share"), "_ImageSS", shot);
            Host.Step();
            Assert.True(Host.Click("ShareButton"));
            share.OnTwitterTextAndImage();
            share.OnTwitterTextAndSS();
            share.OnSavePicture();
            Host.Step();
            var path = Path.Combine(DataPath, "share.png");
            // The first share is text only, with a null image path. The two later shares, and the
            // picture save, all use the same share.png in the data path.
            Assert.Equal(("ナイフでロープを切ってクリア！ #ナイフパズル", (string)null), Plugins.Shared[0]);
            Assert.Equal(new[] { path, path }, Plugins.Shared.Skip(1).Select(x => x.ImagePath));
            Assert.Equal(new[] { path }, Plugins.SavedPictures);
            Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(path).Take(4));
            // The screenshot sprite is made at a width of 1080.
            Assert.Equal(1080, shot.sprite.texture.width);
        }

        private static (GetTimeFromNICT.WWWStatus, GetTimeFromNICT.DateTime) RequestTime(string origin, bool offline = false)
        {
            // The origin is redirected through an environment variable to a local server, and
            // reachability is set or cleared. Both are restored in the finally block, so other
            // tests see the defaults again.
            var old = Environment.GetEnvironmentVariable("GAME_WEB_ORIGIN");
            Environment.SetEnvironmentVariable("GAME_WEB_ORIGIN", origin);
            Application.internetReachability = offline ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
            try
            {
                Boot();
                var c = Scenes.Obj("Time").AddComponent<GetTimeFromNICT>();
                GetTimeFromNICT.DateTime value = null;
                ((IObservableEx<GetTimeFromNICT.DateTime>)c).OnStream().Subscribe(x => value = x);
                // Reflection reads the private _DateTime field, so polling can see when the
                // request finishes. Null counts as None.
                var field = typeof(GetTimeFromNICT).GetField("_DateTime", BindingFlags.Instance | BindingFlags.NonPublic);
                GetTimeFromNICT.WWWStatus Status() => ((GetTimeFromNICT.DateTime)field.GetValue(c))?.Status ?? GetTimeFromNICT.WWWStatus.None;
                // Polls for at most 300 frames with 10 ms sleeps, about 3 s plus frame time, until
                // the status leaves None. The sleeps give the real HTTP request time to complete
                // between frames.
                for (int i = 0; i < 300 && Status() == GetTimeFromNICT.WWWStatus.None; i++)
                {
                    Host.Step();
                    Thread.Sleep(10);
                }
                // One extra frame lets the component push its result onto the stream before it is
                // read.
                Host.Step();
                return (Status(), value);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_WEB_ORIGIN", old);
                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            }
        }

        // Server time is read from the JSON reply's st.
        [Fact]
        public void ServerTimeIsReadFromTheJsonReply()
        {
            var port = FreePort();
            using var server = new HttpListener();
            server.Prefixes.Add($"http://127.0.0.1:{port}/");
            server.Start();
            var path = "";
            // The listener serves exactly one request. It records the path asked for and replies
            // with fixed JSON whose st is 86400.5.
            Task.Run(async () =>
            {
                var ctx = await server.GetContextAsync();
                path = ctx.Request.Url.AbsolutePath;
                var body = Encoding.UTF8.GetBytes("{\"id\":\"ntp\",\"it\":0.0,\"st\":86400.5,\"leap\":36,\"next\":0,\"step\":1}");
                await ctx.Response.OutputStream.WriteAsync(body);
                ctx.Response.Close();
            });
            var (status, time) = RequestTime($"http://127.0.0.1:{port}");
            Assert.Equal(GetTimeFromNICT.WWWStatus.OK, status);
            Assert.Equal("/cgi-bin/json", path);
            // st is read as seconds since the Unix epoch: 86400.5 s is one day and half a second,
            // which gives 1970-01-02 00:00:00.500 UTC.
            Assert.Equal(new DateTime(1970, 1, 2, 0, 0, 0, 500, DateTimeKind.Utc), time.NowDate);
        }

        // Offline, or a request to a closed port, sets Error and pushes it.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void OfflineOrFailingTimeRequestSetsError(bool offline)
        {
            // With offline set, no request should be needed. Otherwise the request goes to a freed
            // port where nothing listens, and both cases must end in Error, with the Error value
            // also pushed on the stream.
            var (status, time) = RequestTime($"http://127.0.0.1:{FreePort()}", offline);
            Assert.Equal(GetTimeFromNICT.WWWStatus.Error, status);
            Assert.Equal(GetTimeFromNICT.WWWStatus.Error, time.Status);
        }

        // Pooled objects preloaded, rented, returned when they finish and reused; IDs count from 1 and restart on Retry.
        [Fact]
        public void PoolsReuseFinishedObjectsAndIdsRestartEachRound()
        {
            Boot();
            GameObject prefab = null;
            Host.Prefabs(() => prefab = new GameObject("Ball", typeof(Ball)));
            // _PoolNum 2 preloads two inactive balls before any Activate.
            var pooler = Place<TestPooler<Ball>>(Scenes.Obj("Balls"), "_PoolNum", 2, "Prefab", prefab);
            Ball[] All() => pooler.GetComponentsInChildren<Ball>(true);
            Assert.Equal(2, All().Length);
            Assert.DoesNotContain(All(), x => x.gameObject.activeSelf);
            // Activate hands the function's result to the ball's Activate, so Value becomes 7.
            var a = pooler.Activate(_ => 7);
            Assert.True(a.gameObject.activeSelf);
            Assert.Equal(7, a.Value);
            a.Finish();
            Assert.False(a.gameObject.activeSelf);
            // Once a has finished, one of the next two activations reuses it, so the pool still
            // holds 2. A third activation while both are busy grows the pool to 3.
            Assert.Contains(a, new[] { pooler.Activate(_ => 1), pooler.Activate(_ => 2) });
            Assert.Equal(2, All().Length);
            pooler.Activate(_ => 3);
            Assert.Equal(3, All().Length);
            GameObject plain = null;
            Host.Prefabs(() => plain = new GameObject("Plain"));
            var set = 0;
            // A pool of a plain Transform, whose prefab has no IPoolObject, still activates its
            // object and calls the function once.
            Assert.True(Place<TestPooler<Transform>>(Scenes.Obj("Plains"), "_PoolNum", 1, "Prefab", plain).Activate(_ => ++set).gameObject.activeSelf);
            Assert.Equal(1, set);

            var ids = Find<IdentificationManager>("GameController");
            // IDs start at 1 and count up. Retry reloads the round, and the new controller found
            // after it starts again from 1.
            Assert.Equal(new[] { 1, 2, 3 }, new[] { ids.GetID(), ids.GetID(), ids.GetID() });
            Assert.True(Host.Click("Retry"));
            Host.Wait(1f);
            Assert.Equal(new[] { 1, 2 }, new[] { Find<IdentificationManager>("GameController").GetID(), Find<IdentificationManager>("GameController").GetID() });
        }
    }
}
