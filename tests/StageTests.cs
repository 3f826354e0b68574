/*
 * Plays single stages through the GameTest host: Boot starts a fresh game on the first stage, Open
 * loads a stage directly, and Throw, Aim and Release drive the shooter with the pointer. Game
 * fetches the GameController singleton anew each time, because Retry and a restart replace it.
 * Watch records what its streams send. Flying and Held tell the thrown knife from the waiting one
 * by body type. The tests check where knives end up, what the HUD, gauge and clear screen show,
 * what is saved and which analytics events are logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Example;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App.Game;
using UnityGame.App.Manager;
using UnityGame.Core;
using Xunit;

namespace Tests
{
    public class StageTests : GameTest
    {
        static GameController Game => Singleton<GameController>.Instance;

        /// <summary>
        /// Subscribes and returns the list it fills; the knife stream sends its current count at
        /// once on subscribing, as the first test shows.
        /// </summary>
        static List<T> Watch<T>(IObservable<T> stream)
        {
            var seen = new List<T>();
            stream.Subscribe(seen.Add);
            return seen;
        }

        static GameObject Flying()
        {
            // The latest flying clone under Shooter; LastOrDefault picks the newest when several
            // are still moving.
            return Host.Objects().LastOrDefault(x => x.name == "Knife(Clone)" && x.transform.parent?.name == "Shooter" && x.GetComponent<Rigidbody2D>().bodyType == RigidbodyType2D.Dynamic);
        }

        static GameObject Held()
        {
            // The waiting knife is the first kinematic clone under Shooter; a knife stuck
            // elsewhere is reparented and no longer matches.
            return Host.Objects().FirstOrDefault(x => x.name == "Knife(Clone)" && x.transform.parent?.name == "Shooter" && x.GetComponent<Rigidbody2D>().bodyType == RigidbodyType2D.Kinematic);
        }

        static void Aim(float angle, float length)
        {
            // A press at DragFrom, then a held move to DragTo(angle, length), each followed by a
            // step so the shooter sees both frames.
            Host.SetPointer(DragFrom, true);
            Host.Step();
            Host.SetPointer(DragTo(angle, length), true);
            Host.Step();
        }

        static void Release()
        {
            Host.SetPointer(Input.mousePosition, false);
            Host.Step();
        }

        static bool[] Shown(string parent)
        {
            // Star images, inactive ones included, count as shown only when both enabled and
            // active.
            return Find(parent).GetComponentsInChildren<Image>(true).Where(x => x.name.StartsWith("Star")).Select(x => x.enabled && x.gameObject.activeSelf).ToArray();
        }

        static void Clear()
        {
            // A straight throw at 1.6 that hits Stage1's target and clears it, as the target and
            // clear tests show.
            Throw(0f, 1.6f);
            Host.Wait(1f);
        }

        [Fact]
        public void StageStartsFromItsSceneNameAndRetryIsNoNewStart()
        {
            Open("Stage3");
            Assert.Equal((3, 3, "Stage3", 5), (Game.StageNo, Game.StageOrderNo, Game.Data.name, Game.Data.KnifeNum));
            Assert.Equal(new[] { 5 }, Watch(Game.OnKnifeObservable()));
            Assert.Contains("Adbrix.FirstTime:start_3", StubLog.Events);
            Assert.Contains("Adbrix.Retention:start_3", StubLog.Events);
            StubLog.Events.Clear();
            var game = Game;
            // Retry builds a new GameController and logs retry_3 events in place of start_3.
            Assert.True(Host.Click("Retry"));
            Host.Wait(1f);
            Assert.NotSame(game, Game);
            Assert.Equal(new[] { "Adbrix.FirstTime:retry_3", "Adbrix.Retention:retry_3" }, StubLog.Events);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void StarsFallAsKnivesAreUsedPastStarNum()
        {
            Boot();
            var stars = Watch(Game.OnStarObservable());
            var seen = new List<int>();
            // Star count after each of four throws at 60 degrees, 0.6 s apart.
            for (int i = 0; i < 4; i++)
            {
                Throw(60f, 3f);
                Host.Wait(0.6f);
                seen.Add(stars.Last());
            }
            Assert.Equal(new[] { 3, 2, 2, 1 }, seen);
        }

        [Fact]
        public void DragAimsAndReleaseThrowsThenRunningOutReloads()
        {
            Boot();
            var knife = Held();
            Aim(20f, 2f);
            var arrow = Find("Arrow");
            var guide = Find<LineRenderer>("GuideLine");
            // A 20-degree drag turns both the knife and the arrow to 20 degrees and stretches the
            // arrow to 0.9, with a guide line of more than two points.
            Assert.Equal(20f, knife.transform.eulerAngles.z, 2);
            Assert.Equal(20f, arrow.transform.eulerAngles.z, 2);
            Assert.Equal(0.9f, arrow.transform.localScale.y, 3);
            Assert.True(guide.enabled);
            Assert.True(guide.positionCount > 2);
            Release();
            Assert.Equal(RigidbodyType2D.Dynamic, knife.GetComponent<Rigidbody2D>().bodyType);
            // Release launches the knife at speed 10 and takes one from the count of five.
            Assert.Equal(10f, knife.GetComponent<Rigidbody2D>().velocity.magnitude, 0);
            Assert.Equal("4", Find<Text>("KnifeNum").text);
            Assert.False(arrow.activeSelf);
            // The next knife appears between 0.45 and 0.55 s after the throw.
            Host.Wait(0.45f);
            Assert.Null(Held());
            Host.Wait(0.1f);
            Assert.NotNull(Held());
            var game = Game;
            // The other four knives take the count to 0. The stage then restarts between 1.3 and
            // 1.8 s after that, with a new GameController and five knives.
            for (int i = 0; i < 4; i++)
            {
                Throw(60f, 3f);
                Host.Wait(0.6f);
            }
            Assert.Equal("0", Find<Text>("KnifeNum").text);
            Host.Wait(1.3f);
            Assert.Same(game, Game);
            Host.Wait(0.5f);
            Assert.NotSame(game, Game);
            Assert.Equal("5", Find<Text>("KnifeNum").text);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void GuideLineStopsAtHardRopesButNotAtCutRopes()
        {
            Open("Stage2");
            Aim(0f, 3.5f);
            var guide = Find<LineRenderer>("GuideLine");
            // An unblocked straight aim gives 31 guide points; marking every rope link Hard cuts
            // the line short, ending near the rope at about 2.8.
            Assert.Equal(31, guide.positionCount);
            Find("Rope").GetComponentsInChildren<RopeChain>().ToList().ForEach(x => x.Attr = RopeAttr.Hard);
            Host.Step();
            Assert.InRange(guide.positionCount, 2, 30);
            Assert.Equal(2.8f, guide.GetPosition(guide.positionCount - 1).y, 1);
        }

        /// <summary>
        /// 20 degrees with a 0.4 drag is too short and 85 degrees is too wide; neither shows the
        /// arrow or guide, and neither throws.
        /// </summary>
        [Theory]
        [InlineData(20f, 0.4f)]
        [InlineData(85f, 3f)]
        public void ShortOrTooWideDragDoesNotThrow(float angle, float length)
        {
            Boot();
            var knife = Held();
            Aim(angle, length);
            Assert.False(Find("Shooter").GetComponentsInChildren<Transform>(true).First(x => x.name == "Arrow").gameObject.activeSelf);
            Assert.False(Find<LineRenderer>("GuideLine").enabled);
            Release();
            Host.Wait(0.6f);
            Assert.Same(knife, Held());
            Assert.Equal("5", Find<Text>("KnifeNum").text);
        }

        [Fact]
        public void KnivesStickFadeOrReboundByWhatTheyHitFirst()
        {
            Boot();
            var board = Find("Board");
            Throw(-17f, 4f);
            var knife = Flying();
            Host.Wait(0.2f);
            var v = knife.GetComponent<Rigidbody2D>().velocity;
            // A -17 degree throw reads 343 in eulerAngles, so a reading below 342 after 0.2 s
            // means the knife has tipped down.
            Assert.True(knife.transform.eulerAngles.z < 342f);
            // The knife's up axis follows its velocity: an Atan2 angle a becomes a + 270, which
            // equals a - 90, so a knife moving straight down (a = -90) reads 180.
            Assert.Equal(Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg + 270f, knife.transform.eulerAngles.z, 1);
            Host.Wait(0.4f);
            // A knife stuck in Board is parented to it and turns kinematic, so moving Board by 0.5
            // moves the knife by the same.
            Assert.Same(board.transform, knife.transform.parent);
            Assert.Equal(RigidbodyType2D.Kinematic, knife.GetComponent<Rigidbody2D>().bodyType);
            var x = knife.transform.position.x;
            board.transform.position += new Vector3(0.5f, 0f, 0f);
            Assert.Equal(x + 0.5f, knife.transform.position.x, 3);

            // A throw at 10 degrees fades part way by 0.8 s and is destroyed by 1.3 s.
            Throw(10f, 4f);
            knife = Flying();
            Host.Wait(0.8f);
            Assert.InRange(knife.GetComponentInChildren<SpriteRenderer>().color.a, 0.01f, 0.99f);
            Host.Wait(0.5f);
            Assert.True(knife == null);

            // With Board moved into that path, the same throw sticks and keeps full alpha.
            board.transform.position = new Vector3(-1.8f, 4.8f, 0f);
            Throw(10f, 4f);
            knife = Flying();
            Host.Wait(1f);
            Assert.Same(board.transform, knife.transform.parent);
            Assert.Equal(1f, knife.GetComponentInChildren<SpriteRenderer>().color.a);

            // An object marked as a Hard rope chain sends the knife back down with spin, and the
            // knife is then destroyed.
            var hard = Scenes.Obj("Hard", Find("Stage1").transform, -1.2f, -1f);
            hard.AddComponent<BoxCollider2D>().size = new Vector2(1f, 0.3f);
            Scenes.Add<RopeChain>(hard, "Attr", RopeAttr.Hard);
            Throw(20f, 4f);
            knife = Flying();
            Host.Wait(0.3f);
            var rb = knife.GetComponent<Rigidbody2D>();
            Assert.True(rb.velocity.y < 0f && rb.angularVelocity != 0f);
            Host.Wait(0.5f);
            Assert.True(knife == null);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void WindmillTakesBubbleFiresAndSpongeFades()
        {
            Open("Stage3");
            var mill = Find("Windmill");
            Throw(-15f, 4f);
            var knife = Flying();
            Host.Wait(0.6f);
            Assert.Same(mill.transform, knife.transform.parent);
            var p = knife.transform.position;
            Host.Wait(0.2f);
            Assert.NotEqual(p, knife.transform.position);

            var held = Find("KnifeBubble").GetComponentsInChildren<Rigidbody2D>().Where(x => x.name == "Knife(Clone)").ToList();
            // A 15-degree throw hits the bubble: its held knives turn dynamic and the thrown knife
            // fades.
            Throw(15f, 4f);
            knife = Flying();
            Host.Wait(0.7f);
            Assert.All(held, x => Assert.Equal(RigidbodyType2D.Dynamic, x.bodyType));
            Assert.InRange(knife.GetComponentInChildren<SpriteRenderer>().color.a, 0.01f, 0.99f);

            // A straight throw ends on the Pad: the knife is not parented and fades, and Pad's
            // alpha drops below 1.
            Throw(0f, 4f);
            knife = Flying();
            Host.Wait(0.8f);
            Assert.Null(knife.transform.parent);
            Assert.InRange(knife.GetComponentInChildren<SpriteRenderer>().color.a, 0.01f, 0.99f);
            Assert.True(Find<SpriteRenderer>("Pad").color.a < 1f);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void HitTargetSplitsReleasesItsJointAndClears()
        {
            Boot();
            var target = Find("Target");
            var load = Scenes.Obj("Load", Find("Stage1").transform, 2f, 0f).AddComponent<Rigidbody2D>();
            load.gravityScale = 0f;
            var joint = target.AddComponent<FixedJoint2D>();
            joint.connectedBody = load;
            var progress = Watch(Game.OnProgressObservable());
            var status = Watch(Game.OnStatusObservable());
            Throw(0f, 1.6f);
            // Steps until the target is gone, for at most 60 steps.
            for (int i = 0; i < 60 && target.activeSelf; i++)
            {
                Host.Step();
            }
            var r = Find<Rigidbody2D>("Right");
            var l = Find<Rigidbody2D>("Left");
            // The halves fly apart and spin outward: Right moves right turning clockwise, and Left
            // moves left turning anticlockwise.
            Assert.True(r.velocity.x > 0f && l.velocity.x < 0f && r.angularVelocity < 0f && l.angularVelocity > 0f);
            Assert.NotNull(Find("SplitEffect(Clone)"));
            // The target's joint lets go of the load, which is left moving up at 5 with gravity
            // off.
            Assert.True(joint.connectedBody == null && !joint.enabled);
            Assert.Equal(5f, load.velocity.y, 3);
            Assert.Equal(1f, progress.Last());
            Host.Step();
            Assert.Equal(GameStatus.Clear, status.Last());
        }

        [Fact]
        public void NetSlowsATargetOnIt()
        {
            Open("Stage3");
            var rb = Find<Rigidbody2D>("NetTarget");
            rb.velocity = new Vector2(1f, 0f);
            Host.Wait(0.3f);
            // NetTarget's speed drops from 1 to between 0.1 and 0.9 within 0.3 s on the net.
            Assert.InRange(rb.velocity.x, 0.1f, 0.9f);
        }

        [Fact]
        public void ClearSavesBestStarsAndOpensTheClearScreen()
        {
            Boot();
            var result = Find<SpriteRenderer>("ResultBg");
            Assert.Equal(0f, result.color.a);
            var status = Watch(Game.OnStatusObservable());
            Throw(0f, 1.6f);
            while (status.Last() != GameStatus.Clear)
            {
                Host.Step();
            }
            Host.Wait(0.95f);
            var save = SaveManager.Instance;
            // By 0.95 s after Clear, stage 1 is saved as cleared with 3 stars, stage 2 is released
            // and clear_1 is logged.
            Assert.True(save.GetStageData(1).IsClear && save.GetStageData(1).Star == 3 && save.GetStageData(2).IsRelease);
            Assert.Equal(new[] { "Adbrix.FirstTime:clear_1", "Adbrix.Retention:clear_1" }, StubLog.Events.Where(x => x.Contains("clear")));
            Assert.Equal(1f, Find<CanvasGroup>("Hud").alpha);
            // At 1.35 s the HUD has faded out but the clear panel is not in yet. By 2.05 s the
            // panel, the result background and three stars show, with a rectangle banner.
            Host.Wait(0.4f);
            Assert.Equal(0f, Find<CanvasGroup>("Hud").alpha);
            Assert.Equal(0f, Find<CanvasGroup>("Clear").alpha);
            Assert.False(IronSource.BannerShown);
            Host.Wait(0.7f);
            Assert.Equal(1f, Find<CanvasGroup>("Clear").alpha);
            Assert.Equal(1f, result.color.a);
            Assert.Equal(new[] { true, true, true }, Shown("Clear"));
            Assert.True(IronSource.BannerShown && IronSource.BannerSize == IronSourceBannerSize.RECTANGLE);

            Assert.True(Host.Click("ClearRetry"));
            Host.Wait(1f);
            // The retry spends one knife on a 60-degree throw before clearing, so 2 stars show,
            // but the saved best stays 3.
            Throw(60f, 3f);
            Host.Wait(0.6f);
            Clear();
            Host.Wait(1.5f);
            Assert.Equal(new[] { true, true, false }, Shown("Clear"));
            Assert.Equal(3, SaveManager.Instance.GetStageData(1).Star);
            Assert.True(Host.Click("Next"));
            Host.Wait(1f);
            Assert.NotNull(Find("Stage2"));
            Assert.Null(Find("Stage1"));
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void ClearBackOpensSelectAndNextIsOffOnTheLastStage()
        {
            Open("Stage3");
            // Next is off on Stage3, the last stage, and on for Stage1.
            Assert.False(Find<Button>("Next").interactable);
            Open("Stage1");
            Assert.True(Find<Button>("Next").interactable);
            Clear();
            Host.Wait(1f);
            Assert.True(Host.Click("ClearBack"));
            Host.Wait(1f);
            Assert.NotNull(Find("Select"));
            Assert.Null(Find("Stage1"));
        }

        [Fact]
        public void HudShowsStageAndKnivesAndItsButtonsWorkOnlyWhilePlaying()
        {
            Boot();
            // The stage number follows the label, zero-padded to two digits.
            Assert.Equal("ステージ01", Find<Text>("StageNo").text);
            Assert.Equal("5", Find<Text>("KnifeNum").text);
            Throw(0f, 1.6f);
            Assert.Equal("4", Find<Text>("KnifeNum").text);
            Host.Wait(0.5f);
            // Clicks on Retry and Back land 0.5 s after a throw but do nothing: Stage1 stays and
            // no retry is logged.
            Assert.True(Host.Click("Retry") && Host.Click("Back"));
            Host.Wait(1f);
            Assert.NotNull(Find("Stage1"));
            Assert.DoesNotContain(StubLog.Events, x => x.Contains("retry"));
            UnityGame.App.Manager.SceneManager.Instance.Change("Stage2", true);
            Host.Wait(1f);
            Assert.True(Host.Click("Back"));
            Host.Wait(1f);
            Assert.NotNull(Find("Select"));
        }

        [Fact]
        public void MeterFollowsProgressAndGaugeShowsStarsAndThirds()
        {
            Open("Stage3");
            var meter = Find<SpriteRenderer>("Meter");
            var slider = Find<Slider>("Gauge");
            Assert.Equal((0f, 1f), (meter.size.y, slider.value));
            Throw(60f, 3f);
            Host.Wait(0.6f);
            // After a throw at 60 degrees the gauge drops to two thirds.
            Assert.Equal(2f / 3f, slider.value, 3);
            Throw(0f, 4f);
            Host.Wait(0.4f);
            // After the next throw the meter grows over time, partly filled at 0.4 s and at 0.5 by
            // 0.9 s. The gauge is then 0.5 and two stars show.
            Assert.InRange(meter.size.y, 0.01f, 0.49f);
            Host.Wait(0.5f);
            Assert.Equal(0.5f, meter.size.y, 3);
            Assert.Equal(0.5f, slider.value, 3);
            Assert.Equal(new[] { true, true, false }, Shown("ScoreGauge"));
        }
    }
}
