/*
 * Plays the stage gimmicks in Stage2 and Stage3 through the GameTest host and checks their
 * physics. The gimmicks are rope links and hinges, rope cuts that make hanging and falling pieces,
 * the pulley wheel and its loads, the knife bubble, a ping-pong mover and a rotator. Stab is the
 * shared way to cut: it fires a copy of the shooter's waiting knife through a chosen link. Near
 * and Turn compare physics values that only come close to the expected ones.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using UniRx;
using UnityEngine;
using UnityGame.App;
using UnityGame.App.Game;
using UnityGame.Utility;
using Xunit;

namespace Tests
{
    public class GimmickTests : GameTest
    {
        /// <summary>
        /// Records the name of every collider that starts touching the object it is added to, to
        /// check which collisions the game ignores.
        /// </summary>
        private class Contacts : MonoBehaviour
        {
            public readonly List<string> Names = new List<string>();

            private void OnCollisionEnter2D(Collision2D c)
            {
                Names.Add(c.collider.name);
            }
        }

        private static void Near(float expected, float actual, float tolerance = 0.05f)
        {
            Assert.InRange(actual, expected - tolerance, expected + tolerance);
        }

        private static float Turn(float from, float to)
        {
            // Signed shortest turn from one angle to another, in [-180, 180). C#'s % keeps the
            // sign of its left side, so 540 is added to make the value positive before the second
            // %. From 350 to 10: -340 % 360 = -340, plus 540 gives 200, % 360 gives 200, minus 180
            // gives 20.
            return ((to - from) % 360f + 540f) % 360f - 180f;
        }

        // A clone of the waiting knife, shot leftwards through the link from 1 unit to its right.
        private static void Stab(GameObject link)
        {
            var knife = Object.Instantiate(Find("Shooter").GetComponentInChildren<Knife>().gameObject);
            Host.Step();
            knife.transform.position = link.transform.position + Vector3.right;
            // At 90 degrees about z, the knife's up axis points left, toward the link one unit
            // away.
            knife.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
            knife.GetComponent<Knife>().Shot(10f);
            Host.Wait(0.3f);
        }

        [Fact]
        public void RopeLinksJoinAnchorToPostAndCutsMakeHangingThenFallingPieces()
        {
            Open("Stage2");
            var rope = Find("Anchor").GetComponentInChildren<Rope>();
            var links = rope.GetComponentsInChildren<RopeChain>().Select(x => x.gameObject).ToArray();
            var bodies = links.Select(x => x.GetComponent<Rigidbody2D>()).ToArray();
            var hinges = links.Select(x => x.GetComponent<HingeJoint2D>()).ToArray();
            var post = Find("Post");
            var line = rope.GetComponent<LineRenderer>();
            // Five links: the two end links have half-height colliders, offset down on the first
            // and up on the last, and the three middle links are full length.
            Assert.Equal(new[] { "0.12/-0.06", "0.27/0.00", "0.27/0.00", "0.27/0.00", "0.12/0.06" },
                links.Select(x => x.GetComponent<BoxCollider2D>()).Select(x => $"{x.size.y:0.00}/{x.offset.y:0.00}"));
            Assert.Equal(new[] { true, false, false, false, false }, bodies.Select(x => x.freezeRotation));
            // Each link hangs from the one before it, and the first hangs from Anchor; Post hangs
            // from the last link, so the rope joins Anchor to Post.
            Assert.Equal(new[] { Find("Anchor").GetComponent<Rigidbody2D>() }.Concat(bodies.Take(4)), hinges.Select(x => x.connectedBody));
            Assert.Same(bodies[4], post.GetComponent<HingeJoint2D>().connectedBody);
            Assert.Equal(links.Select(x => x.transform.position), Enumerable.Range(0, line.positionCount).Select(line.GetPosition));

            var cuts = new List<GameObject>();
            ((ICut)rope).OnCutObservable().Subscribe(cuts.Add);
            // Cutting link 2 hides it. Links 4 and 3 move, in that order, into a new Rope(Clone)
            // hanging from Post, with hinges running from Post to 4 to 3, colliders off and bodies
            // dynamic. Both lines keep two points.
            Stab(links[2]);
            var piece = links[4].transform.parent.gameObject;
            var pieceLine = piece.GetComponent<LineRenderer>();
            Assert.False(links[2].activeSelf);
            Assert.Equal("Rope(Clone)", piece.name);
            Assert.Equal(new[] { links[4], links[3] }, piece.GetComponentsInChildren<RopeChain>().Select(x => x.gameObject));
            Assert.Equal(new[] { post.GetComponent<Rigidbody2D>(), bodies[4] }, new[] { hinges[4].connectedBody, hinges[3].connectedBody });
            Assert.All(links.Skip(3), x => Assert.False(x.GetComponent<Collider2D>().enabled));
            Assert.All(bodies.Skip(3), x => Assert.Equal(RigidbodyType2D.Dynamic, x.bodyType));
            Assert.Equal((2, 2), (line.positionCount, pieceLine.positionCount));
            Assert.True(Vector3.Distance(links[4].transform.position, pieceLine.GetPosition(0)) < 0.1f);
            Assert.True(links[4].transform.position.y < 2.7f);

            // Cutting link 0 leaves link 1 in its own dynamic Rope(Clone), which falls. The
            // original line then has no points, and OnCutObservable has sent the rope object once
            // per cut.
            Stab(links[0]);
            var fallen = links[1].transform.parent.GetComponent<Rigidbody2D>();
            Assert.Equal(("Rope(Clone)", RigidbodyType2D.Dynamic), (fallen.name, fallen.bodyType));
            Assert.NotSame(piece, fallen.gameObject);
            Assert.Same(fallen, hinges[1].connectedBody);
            Assert.True(links[1].transform.position.y < 3.6f);
            Assert.Equal(0, line.positionCount);
            Assert.Equal(new[] { rope.gameObject, rope.gameObject }, cuts);

            // A separate LineRenderer with a RopeRenderer: after the object moves to (0, 2), its
            // points read (1, 2) and (0, 3), shifted by the move.
            var lineObj = Scenes.Obj("Line", Find("Stage2").transform);
            var drawn = lineObj.AddComponent<LineRenderer>();
            drawn.positionCount = 2;
            drawn.SetPositions(new[] { new Vector3(1f, 0f, 0f), new Vector3(0f, 1f, 0f) });
            lineObj.AddComponent<RopeRenderer>();
            Host.Step();
            lineObj.transform.position = new Vector3(0f, 2f, 0f);
            Host.Step();
            Assert.Equal(new[] { new Vector3(1f, 2f, 0f), new Vector3(0f, 3f, 0f) }, new[] { drawn.GetPosition(0), drawn.GetPosition(1) });
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void PulleyDropsCutLoadsAndRopeCutFiresReactionsWithCollisionsIgnored()
        {
            Open("Stage2");
            var pulley = Find("Pulley").transform.position;
            var wheel = Find("Wheel").transform;
            var loads = new[] { Find("Load0"), Find("Load1") };
            void OnWheel()
            {
                // Each load hangs 1.45 from the pulley's centre along the wheel's up axis, the two
                // on opposite sides, and stays there as the wheel turns.
                Assert.True(Vector3.Distance(pulley + wheel.rotation * Vector3.up * 1.45f, loads[0].transform.position) < 0.01f);
                Assert.True(Vector3.Distance(pulley + wheel.rotation * Vector3.up * -1.45f, loads[1].transform.position) < 0.01f);
            }
            OnWheel();
            var z = wheel.eulerAngles.z;
            Host.Wait(0.5f);
            // The wheel turns about 15 degrees in 0.5 seconds while both loads hang.
            Near(15f, Turn(z, wheel.eulerAngles.z), 0.6f);
            OnWheel();

            var target = Find("Target");
            var contacts = target.AddComponent<Contacts>();
            // Lid is laid over Target, yet after two steps Target has logged no contact, so the
            // two do not collide.
            Find("Lid").transform.position = target.transform.position;
            Host.Step(2);
            Assert.Empty(contacts.Names);
            var links = Find("Anchor").GetComponentsInChildren<RopeChain>().Select(x => x.gameObject).ToArray();
            Scenes.Obj("Added", target.transform).AddComponent<BoxCollider2D>();
            // Cutting the rope fires its reactions: Lid is removed, Hinge loses its limits, Block
            // stops simulating and Crate becomes dynamic.
            Stab(links[2]);
            Assert.Null(Find("Lid"));
            Assert.False(Find("Hinge").GetComponent<HingeJoint2D>().useLimits);
            Assert.False(Find("Block").GetComponent<Rigidbody2D>().simulated);
            Assert.Equal(RigidbodyType2D.Dynamic, Find("Crate").GetComponent<Rigidbody2D>().bodyType);
            contacts.Names.Clear();
            // On the rope's first link Target logs no contact, but on load 0 it touches the load's
            // chain, so only some ropes are ignored.
            target.transform.position = links[0].transform.position;
            Host.Step();
            Assert.Empty(contacts.Names);
            target.transform.position = loads[0].transform.position;
            Host.Step();
            Assert.Contains("RopeChain(Clone)", contacts.Names);
            target.transform.position = new Vector3(1.5f, 2f, 0f);

            var y = loads[1].transform.position.y;
            // Cutting load 1's chain drops it, while load 0 stays kinematic.
            Stab(loads[1].GetComponentInChildren<RopeChain>().gameObject);
            Host.Wait(0.2f);
            Assert.Equal(new[] { RigidbodyType2D.Kinematic, RigidbodyType2D.Dynamic }, loads.Select(x => x.GetComponent<Rigidbody2D>().bodyType));
            Assert.True(loads[1].transform.position.y < y - 0.5f);
            z = wheel.eulerAngles.z;
            // Load 0 is cut too. The wheel still turns during the wait, then stops for good once
            // both loads are gone.
            Stab(loads[0].GetComponentInChildren<RopeChain>().gameObject);
            Host.Wait(0.2f);
            Assert.Equal(RigidbodyType2D.Dynamic, loads[0].GetComponent<Rigidbody2D>().bodyType);
            Assert.NotEqual(z, wheel.eulerAngles.z);
            z = wheel.eulerAngles.z;
            Host.Step(10);
            Assert.Equal(z, wheel.eulerAngles.z);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void BubbleTurnsAndFiresKnivesMoverPingPongsForItsLoopsRotatorTurnsWhileEnabled()
        {
            Open("Stage3");
            var bubble = Find("KnifeBubble");
            var knives = bubble.GetComponentsInChildren<Knife>().Select(x => x.transform).ToArray();
            var z = knives.Select(x => x.eulerAngles.z).ToArray();
            var x0 = bubble.transform.position.x;
            Host.Wait(0.5f);
            Assert.Equal(2, knives.Length);
            // Both knives in the bubble turn about 45 degrees in 0.5 seconds while the bubble
            // moves sideways.
            Assert.All(knives.Select((k, i) => Turn(z[i], k.eulerAngles.z)), d => Near(45f, d, 0.8f));
            Assert.True(Mathf.Abs(bubble.transform.position.x - x0) > 0.1f);
            // After this throw the knives fly off as dynamic bodies and the bubble's collider and
            // sprite go away. Its body turns static, so it stops moving.
            Throw(8f, 3.5f);
            Host.Wait(1.2f);
            Assert.All(knives, k => Assert.Equal(RigidbodyType2D.Dynamic, k.GetComponent<Rigidbody2D>().bodyType));
            Assert.All(knives, k => Assert.True(Vector3.Distance(k.position, bubble.transform.position) > 2f));
            Assert.False(bubble.GetComponentInChildren<Collider2D>().enabled);
            Assert.Equal(0f, bubble.GetComponentInChildren<SpriteRenderer>().color.a);
            Assert.Equal(RigidbodyType2D.Static, bubble.GetComponent<Rigidbody2D>().bodyType);
            x0 = bubble.transform.position.x;
            Host.Wait(0.5f);
            Assert.Equal(x0, bubble.transform.position.x);

            var mover = Scenes.Obj("Mover", Find("Stage3").transform, 0f, -2f);
            mover.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            // Speed 1, 1 second each way, one loop. Sampled every 0.5 s, x reads 0.5, 1, 0.5, 0,
            // then stays 0 once the loop is done.
            Scenes.Add<MovePingpong>(mover, "_Speed", 1f, "_MoveSec", 1f, "_LoopCount", 1);
            var xs = Enumerable.Range(0, 6).Select(_ =>
            {
                Host.Wait(0.5f);
                return mover.transform.position.x;
            }).ToArray();
            Assert.All(xs.Zip(new[] { 0.5f, 1f, 0.5f, 0f, 0f, 0f }), p => Near(p.Second, p.First));

            var mill = Find("Windmill").transform;
            var r = mill.eulerAngles.z;
            Host.Step(10);
            // Ten steps turn the windmill 10 degrees, and it does not turn once SimpleRotation is
            // disabled.
            Near(10f, Turn(r, mill.eulerAngles.z), 0.01f);
            mill.GetComponent<SimpleRotation>().enabled = false;
            r = mill.eulerAngles.z;
            Host.Step(10);
            Assert.Equal(r, mill.eulerAngles.z);
            Assert.Empty(Host.Errors);
        }
    }
}
