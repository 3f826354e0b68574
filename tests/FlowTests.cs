/*
 * Drives the app's scene flow through the GameTest host. Boot and Reboot start the app, Open loads
 * a scene, Host.Click, Step and Wait advance it, and Find looks objects up by name. Record taps
 * the app's SceneManager so a test can compare the exact order of scene events in _Events and of
 * change notices in _Changes. Each test sets up save data or scenes, then checks what loads, which
 * sound plays, and when input and fades switch.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityGame.App.Manager;
using UnityGame.App.Presenter;
using UnityGame.App.Scene;
using UnityGame.Core;
using UnityGame.Data;
using Xunit;
using S = Example.Scenes;

namespace Tests
{
    public class FlowTests : GameTest
    {
        private readonly List<string> _Events = new List<string>();
        private readonly List<string> _Changes = new List<string>();

        /// <summary>
        /// Fully qualified because the imported UnityGame.App.Manager namespace has its own
        /// SceneManager, which the tests use elsewhere.
        /// </summary>
        private static string Active => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

        /// <summary>
        /// True when the Decide sound is playing for any index 0 to 3 passed to IsPlayingSe.
        /// </summary>
        private static bool DecidePlaying => Enumerable.Range(0, 4).Any(i => SoundManager.Instance.IsPlayingSe(SoundManager.Se.Decide, i));

        /// <summary>
        /// Subscribes to the stream that Add returns for a throwaway Probe name, then removes the
        /// name; the tests rely on that stream still reporting every scene's events. onEvent runs
        /// after each event is recorded, so a test can alter a scene the moment it reaches a given
        /// event.
        /// </summary>
        private void Record(System.Action<SceneParam> onEvent = null)
        {
            var manager = SceneManager.Instance;
            var stream = manager.Add("Probe");
            manager.Remove("Probe");
            stream.Subscribe(x =>
            {
                _Events.Add($"{x.Event}:{x.Name}");
                onEvent?.Invoke(x);
            });
            manager.OnChangeScene().Subscribe(x => _Changes.Add($"{x.Event}:{x.Name}"));
        }

        private static List<SelectItem> Tiles(bool all = false)
        {
            // Passing true includes inactive tiles, so with all set this counts the whole pool;
            // otherwise it keeps only tiles whose Active flag is set.
            return Find("Content").GetComponentsInChildren<SelectItem>(true).Where(x => all || x.Active).ToList();
        }

        // Init turns logging and multi-touch off, starts the analytics SDKs and loads build scene 1.
        [Fact]
        public void BootStartsSdksWithLoggingAndMultiTouchOffAndLoadsTop()
        {
            // The second boot is not a first run, so it lands on Top, and the log then holds only
            // that boot's SDK calls.
            Boot();
            Reboot();
            Assert.False(Debug.unityLogger.logEnabled);
            Assert.False(Input.multiTouchEnabled);
            Assert.Equal(new[] { "Igaworks.InitPlugin", "Igaworks.startApplication", "Igaworks.startSession", "Tenjin.Connect:YOUR_TENJIN_API_KEY" }, StubLog.Events);
            Assert.Equal("Top", Active);
            Assert.NotNull(Find("Start"));
            Assert.Empty(Host.Errors);
        }

        // The first boot saves its flag, sends "startup" and opens the first stage; the next boot stays on Top.
        [Fact]
        public void FirstBootSavesTheFlagAndOpensTheFirstStageThenTheTitleStays()
        {
            // The first boot writes save.dat and goes to the first stage in DataStage.Order
            // instead of Top.
            Boot();
            Assert.True(File.Exists(Path.Combine(DataPath, "save.dat")));
            Assert.Equal(Resources.Load<DataStage>("DataStage").Order[0].StageName, Active);
            Assert.NotNull(Find("Target"));
            Assert.Contains("Adbrix.FirstTime:startup", StubLog.Events);
            Reboot();
            Assert.Equal("Top", Active);
            Assert.Null(Find("Stage1"));
            Assert.DoesNotContain("Adbrix.FirstTime:startup", StubLog.Events);
        }

        // Start opens Select with the decide sound; Random opens the cleared stage.
        [Fact]
        public void TitleStartOpensSelectAndRandomOpensAClearedStage()
        {
            Open("Top");
            Assert.True(Host.Click("Start"));
            Assert.True(DecidePlaying);
            Host.Wait(1f);
            Assert.Equal("Select", Active);
            // Stage 3 is made the only cleared stage, so Random has one choice and must open
            // Stage3.
            SaveManager.Instance.GetStageData(3).IsClear = true;
            SceneManager.Instance.Change("Top", true);
            Host.Wait(1f);
            Assert.True(Host.Click("Random"));
            Assert.True(DecidePlaying);
            Host.Wait(1f);
            Assert.Equal("Stage3", Active);
            Assert.Empty(Host.Errors);
        }

        // A Changer button loads a scene with PreLoad, Loaded, Showed, input off and fades during the change.
        [Fact]
        public void ChangerButtonLoadsTheSceneWithFadeInAndInputOffUntilShowed()
        {
            Open("Top");
            var topInput = Find<EventSystem>("EventSystem");
            // A button made in the test with a Changer for Stage1, so the Changer path is checked
            // apart from the scene's own buttons.
            var go = S.Obj("Go", Find("Canvas").transform, 0f, 0f, typeof(RectTransform), typeof(Image), typeof(Button));
            S.Add<Changer>(go, "_Name", "Stage1", "_IsSingle", true);
            Host.Step();
            // On Loaded the new scene's Bg is made transparent, so the fade-in that follows can be
            // seen between 0 and 1 after ten steps.
            Record(x =>
            {
                if (x.Event == SceneEvent.Loaded)
                {
                    Find<SpriteRenderer>("Bg").color = new Color(1f, 1f, 1f, 0f);
                }
            });
            Assert.True(Host.Click("Go"));
            Assert.True(DecidePlaying);
            Assert.False(topInput.enabled);
            Host.Step(10);
            var root = Find("Stage1");
            var input = root.GetComponentInChildren<EventSystem>();
            var group = root.GetComponentInChildren<CanvasGroup>();
            var sprite = Find<SpriteRenderer>("Bg");
            var camera = root.GetComponentInChildren<Camera>();
            Assert.False(input.enabled);
            Assert.InRange(group.alpha, 0.01f, 0.99f);
            Assert.InRange(sprite.color.a, 0.01f, 0.99f);
            Assert.Equal(1f, camera.depth);
            Host.Wait(1f);
            Assert.Equal(new[] { "PreLoad:Stage1", "Loaded:Stage1", "Showed:Stage1" }, _Events);
            Assert.True(input.enabled);
            Assert.Equal(1f, group.alpha);
            Assert.Equal(1f, sprite.color.a);
            Assert.Equal(0f, camera.depth);
            Assert.Empty(Host.Errors);
        }

        // Changing back to a listed scene hides and unloads the ones above; Back, Reload and OnChangeScene.
        [Fact]
        public void ChangeBackBackAndReloadHideUnloadAndShowScenes()
        {
            Open("Top");
            Record();
            var manager = SceneManager.Instance;
            // Changes made with false keep earlier scenes: Select stays loaded, yet its Content is
            // not found while Stage1 is over it.
            manager.Change("Select", false);
            Host.Wait(1f);
            manager.Change("Stage1", false);
            Host.Wait(1f);
            Assert.Null(Find("Content"));
            manager.Back();
            Host.Wait(1f);
            Assert.Null(Find("Stage1"));
            Assert.NotNull(Find("Content"));
            manager.Change("Top", false);
            Host.Wait(1f);
            Assert.Null(Find("Select"));
            var top = Find("Top");
            manager.Reload();
            Host.Wait(1f);
            Assert.NotSame(top, Find("Top"));
            // Matched with the next test, where returning to Top logs Hide:Top and Hidden:Top, the
            // list splits by call. Each change gives PreLoad, Loaded and Showed. Back gives
            // Hide:Select and Hidden:Select. The change to Top gives Hide:Top and Hidden:Top.
            // Reload gives only Showed:Top, though Top is a new object.
            Assert.Equal(new[] { "PreLoad:Select", "Loaded:Select", "Showed:Select", "PreLoad:Stage1", "Loaded:Stage1", "Showed:Stage1",
                "Hide:Select", "Hidden:Select", "Hide:Top", "Hidden:Top", "Showed:Top" }, _Events);
            // OnChangeScene reports only the Showed and Hidden steps, in the same order.
            Assert.Equal(_Events.Where(x => x.StartsWith("Showed") || x.StartsWith("Hidden")), _Changes);
            Assert.True(Host.Click("Start"));
            Assert.Empty(Host.Errors);
        }

        // A scene without an EventSystem still loads, shows, and is hidden when changing back.
        [Fact]
        public void SceneWithoutEventSystemShowsAndIsHidden()
        {
            Open("Top");
            // A scene built in code with only a camera and a Base component, so nothing in it has
            // an EventSystem.
            Host.RegisterScene("Plain", () =>
            {
                var root = S.Obj("Plain");
                S.Obj("Camera", root.transform).AddComponent<Camera>();
                root.AddComponent<Base>();
            });
            Record();
            SceneManager.Instance.Change("Plain", false);
            Host.Wait(1f);
            SceneManager.Instance.Change("Top", false);
            Host.Wait(1f);
            Assert.Equal(new[] { "PreLoad:Plain", "Loaded:Plain", "Showed:Plain", "Hide:Top", "Hidden:Top" }, _Events);
            Assert.Null(Find("Plain"));
            Assert.Empty(Host.Errors);
        }

        // A centred grid from a small pool starting at the stage in progress, reused on scrolling; a tile opens its stage.
        [Fact]
        public void SelectShowsTilesFromThePoolAtTheStageInProgressAndOpensAStage()
        {
            Boot();
            var save = SaveManager.Instance;
            // Stages 1 and 2 are cleared with 2 and 1 stars, and 3 is released but not cleared, so
            // stage 3 is the one in progress.
            save.GetStageData(1).IsClear = true;
            save.GetStageData(1).Star = 2;
            save.GetStageData(2).IsClear = save.GetStageData(2).IsRelease = true;
            save.GetStageData(2).Star = 1;
            save.GetStageData(3).IsRelease = true;
            Record(x =>
            {
                // Shrinks the scroll view to 280 by 100 as soon as Select loads, which keeps only
                // a few tiles active.
                if (x.Event == SceneEvent.Loaded && x.Name == "Select")
                {
                    ((RectTransform)Find("Scroll").transform).sizeDelta = new Vector2(280f, 100f);
                }
            });
            SceneManager.Instance.Change("Select", true);
            Host.Wait(1f);
            var content = Find("Content").transform;
            // On opening, the grid is scrolled to stage 3. Content sits at y 160, and the only
            // active tile is 03 at (70, -210), in the in-progress colour and without Stars.
            Assert.Equal(160f, content.localPosition.y);
            var tile = Assert.Single(Tiles());
            Assert.Equal(new Vector3(70f, -210f, 0f), tile.transform.localPosition);
            Assert.Equal("03", tile.GetComponentInChildren<Text>().text);
            Assert.Equal(new Color(1f, 0.8f, 0f, 1f), tile.GetComponentInChildren<Text>().color);
            Assert.Null(Find("Stars"));
            // Scrolling to the top reuses pooled tiles for stages 01 and 02, in the columns at x
            // 70 and 210.
            content.localPosition = Vector3.zero;
            Host.Step();
            var tiles = Tiles().OrderBy(x => x.transform.localPosition.x).ToList();
            Assert.Equal(new[] { 70f, 210f }, tiles.Select(x => x.transform.localPosition.x));
            Assert.Equal(new[] { "01", "02" }, tiles.Select(x => x.GetComponentInChildren<Text>().text));
            // Skip(1) drops each tile's own Image, leaving its three star images: 2 stars give
            // true, true, false and 1 star gives true, false, false.
            Assert.Equal(new[] { true, true, false, true, false, false }, tiles.SelectMany(x => x.GetComponentsInChildren<Image>().Skip(1).Select(y => y.enabled)));
            Assert.Equal(6, Tiles(true).Count);
            Assert.True(Host.Click(tiles[1].gameObject));
            Host.Wait(1f);
            Assert.Equal("Stage2", Active);
            Assert.Empty(Host.Errors);
        }

        // Random does nothing while no stage is cleared; a locked tile shows no number and takes no click.
        [Fact]
        public void RandomWithNothingClearedAndLockedTilesDoNothing()
        {
            Open("Top");
            Assert.True(Host.Click("Random"));
            Assert.False(DecidePlaying);
            Host.Wait(1f);
            Assert.Equal("Top", Active);
            SceneManager.Instance.Change("Select", true);
            Host.Wait(1f);
            // Locked tiles are the ones whose number Text is off; the fresh save leaves two of
            // them in view.
            var locked = Tiles().Where(x => !x.GetComponentInChildren<Text>().enabled).ToList();
            Assert.Equal(2, locked.Count);
            Assert.All(locked, x => Assert.False(x.GetComponent<Button>().enabled));
            Assert.False(Host.Click(locked[0].gameObject));
            Host.Wait(1f);
            Assert.Equal("Select", Active);
        }
    }
}
