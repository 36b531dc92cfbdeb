/*
 * Tests the VellaVia engine pieces one at a time: screen manager, screen fades, layers,
 * behaviours, camera, message queue, touch buttons, circle collision, motion, colour fades, queued
 * actions, timers and frame animation. The helper classes expose protected members (FadeOutLevel,
 * AddLayer, AddBehavior) and log each Update by name so the order can be checked. The constructor
 * replaces the static input and fixes the frame time at 0.25 seconds, so every time-based number
 * below counts quarter seconds; the drawing tests at the end need the shared game from the "Game"
 * collection.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using VellaVia.Core;
using VellaVia.Core.Behaviors;
using VellaVia.Core.Collisions;
using Xunit;

namespace IntelliWriter.Tests
{
    public class TestSprite : Sprite
    {
        public readonly List<string> Log;
        public readonly string Name;

        public TestSprite(string name = "sprite", List<string> log = null)
        {
            Name = name;
            Log = log ?? new List<string>();
            // A 16 by 16 source rectangle gives the sprite its size; the collision test below hits
            // points less than 8 from its centre.
            SourceRectangle = new Rectangle(0, 0, 16, 16);
        }

        public void Add(Behavior behavior)
        {
            AddBehavior(behavior);
        }

        public override void Update()
        {
            // Logs the name on every Update, which the order tests read back.
            Log.Add(Name);
            base.Update();
        }
    }

    public class TestScreen : LayeredScreen
    {
        public bool Unloaded;

        public TestScreen()
        {
            Initialize(new Camera(new Rectangle(0, 0, 200, 100)));
        }

        public float Level
        {
            get { return FadeOutLevel; }
            set { FadeOutLevel = value; }
        }

        public Layer Add(string name, float zorder)
        {
            return AddLayer(name, zorder);
        }

        public override void UnloadContent()
        {
            base.UnloadContent();
            Unloaded = true;
        }
    }

    public class StepAction : Action
    {
        public int Steps;
        public int Length;

        public override void Update()
        {
            // Counts its own updates and expires once Steps reaches Length.
            IsExpired = ++Steps >= Length;
        }
    }

    public class Frames : MultiFrameSprite
    {
        public Frames()
        {
            // Frame 0 lasts 0.1 seconds and frame 1 lasts 0.2, each a one-pixel rectangle whose X
            // tells them apart.
            AddFrame(0.1f, new Rectangle(0, 0, 1, 1));
            AddFrame(0.2f, new Rectangle(1, 0, 1, 1));
        }
    }

    public class VellaViaCoreTests
    {
        public VellaViaCoreTests()
        {
            VellaViaBase.Input = new Input();
            // Set again before every test because the value is static and some tests change it.
            VellaViaBase.ElapsedGameTimeSeconds = 0.25f;
        }

        [Fact]
        public void ScreenManagerAddsOnNextUpdateAndRemovesAFadedOutScreen()
        {
            var manager = new ScreenManager();
            var screen = new TestScreen();
            var sprite = new TestSprite();
            screen.Add("Sprites", 0).AddSprite(sprite);
            // Adding does not update the screen; it joins on the next manager Update.
            manager.AddScreen(screen);
            Assert.Empty(sprite.Log);

            manager.Update();
            Assert.Single(sprite.Log);

            screen.FadeOut();
            // One 0.25 s update after FadeOut takes the level from 0 to 0.5; two more leave the
            // screen Expired but still loaded, it is unloaded only after two further updates, and
            // of the five updates the sprite saw four.
            manager.Update();
            Assert.Equal(0.5f, screen.Level);
            manager.Update();
            manager.Update();
            Assert.Equal(ScreenState.Expired, screen.State);
            Assert.False(screen.Unloaded);

            manager.Update();
            manager.Update();
            Assert.True(screen.Unloaded);
            Assert.Equal(4, sprite.Log.Count);
        }

        [Fact]
        public void FadeInClearsTheOverlay()
        {
            var screen = new TestScreen { Level = 1.0f };
            // Five 0.25 s updates bring the level from 1 to 0 and clear the Fade flag.
            screen.FadeIn();
            for (int i = 0; i < 5; i++)
            {
                screen.Update();
            }

            Assert.Equal(0.0f, screen.Level);
            Assert.False(screen.State.HasFlag(ScreenState.Fade));
        }

        [Fact]
        public void LayersRunByZOrderAndSpritesJoinOnTheNextUpdateAndLeaveWhenExpired()
        {
            var log = new List<string>();
            var screen = new TestScreen();
            var top = screen.Add("Top", 2);
            var bottom = screen.Add("bottom", 1);
            var late = new TestSprite("late", log);
            var expiring = new TestSprite("expiring", log);
            top.AddSprite(new TestSprite("top", log));
            bottom.AddSprite(expiring);

            // Layers update by rising z-order, so bottom (1) runs before Top (2) though added
            // later; late, added after this update, first runs on the next.
            screen.Update();
            top.AddSprite(late);
            Assert.Equal(new[] { "expiring", "top" }, log);
            // The lookup by "BOTTOM" finds the layer added as "bottom".
            Assert.Same(bottom, screen.Layers["BOTTOM"]);

            log.Clear();
            expiring.State = SpriteState.Expired;
            screen.Update();
            screen.Update();
            // The expired sprite is absent from both later updates.
            Assert.Equal(new[] { "top", "late", "top", "late" }, log);
        }

        [Fact]
        public void BehavioursAreFoundByTypeAndName()
        {
            var sprite = new TestSprite();
            var first = new FadeBehavior(sprite, Color.Red, 1);
            var second = new FadeBehavior(sprite, Color.Blue, 1) { Name = "Second" };
            sprite.Add(first);
            sprite.Add(second);

            // Without a name the first behaviour of the type is returned; the name lookup matches
            // "second" to "Second"; a missing type or name gives null.
            Assert.Same(first, sprite.Behavior<FadeBehavior>());
            Assert.Same(second, sprite.Behavior<FadeBehavior>("second"));
            Assert.Null(sprite.Behavior<ButtonBehavior>());
            Assert.Null(sprite.Behavior<FadeBehavior>("third"));
        }

        [Fact]
        public void CameraMapsWorldToViewportAndBackWithinItsBounds()
        {
            // A 200 by 100 viewport showing 100 by 50 world units scales by 2, and the camera
            // position maps to the viewport centre: (50, 20) to (100, 50), while pixel (120, 50)
            // is 20 pixels or 10 units right of centre, (60, 20).
            var camera = new Camera(new Rectangle(0, 0, 200, 100)) { VisibleWorldDimension = new Vector2(100, 50) };
            camera.SetPosition(new Vector2(50, 20));
            camera.Update();
            Assert.Equal(new Vector2(100, 50), Vector2.Transform(new Vector2(50, 20), camera.WorldToViewPort));
            Assert.Equal(new Vector2(60, 20), camera.ToWorldCoordinates(new Point(120, 50)));

            camera.MovePosition(new Vector2(10, 0));
            camera.Update();
            // MovePosition shifts the view opposite to its vector: (50, 20) moved by (10, 0)
            // centres on (40, 20).
            Assert.Equal(new Vector2(40, 20), camera.ToWorldCoordinates(new Point(100, 50)));

            camera.MovePosition(new Vector2(1000, -1000));
            camera.Update();
            // The centre is then clamped to the 200 by 100 bounds: 40 - 1000 becomes 0 and 20 +
            // 1000 becomes 100.
            Assert.Equal(new Vector2(0, 100), camera.ToWorldCoordinates(new Point(100, 50)));
        }

        [Fact]
        public void MessagesArriveOnTheNextHandlingAtEveryHandlerOfTheirType()
        {
            var queue = new MessageQueue();
            var got = new List<string>();
            queue.AddMessageHandler(1, m => got.Add("a" + m.UserData));
            queue.AddMessageHandler(1, m => got.Add("b" + m.UserData));
            queue.AddMessageHandler(2, m => got.Add("c" + m.UserData));

            queue.EnqueueMessage(1, "x");
            queue.EnqueueMessage(3, "y");
            Assert.Empty(got);
            // Enqueued messages wait for HandleMessages; type 1 reaches both its handlers in the
            // order added, type 3 has none, and a second call delivers nothing more.
            queue.HandleMessages();
            Assert.Equal(new[] { "ax", "bx" }, got);
            queue.HandleMessages();
            Assert.Equal(2, got.Count);
        }

        /// <summary>
        /// Replaces all touches with one touch, id 1, at viewport (x, 50), and runs one screen
        /// update to deliver it.
        /// </summary>
        private static void Touch(TestScreen screen, TouchLocationState state, float x)
        {
            VellaViaBase.Input.TouchState.Clear();
            VellaViaBase.Input.TouchState.Add(new TouchLocation(1, state, new Vector2(x, 50)));
            screen.Update();
        }

        [Fact]
        public void TouchesReachButtonsInWorldSpace()
        {
            var screen = new TestScreen();
            var button = new TestSprite { Position = new Vector2(30, 0) };
            button.Collision = new CircleCollision(button);
            var clicks = new List<Vector2>();
            button.Add(new ButtonBehavior(button, t => clicks.Add(t.Position)));
            screen.Add("Buttons", 0).AddSprite(button);

            // The test camera maps viewport (130, 50) to world (30, 0), the button's centre, i.e.
            // world = viewport - (100, 50); the release at 135 clicks at (35, 0).
            Touch(screen, TouchLocationState.Pressed, 130);
            Assert.True(button.Behavior<ButtonBehavior>().IsDown);
            Touch(screen, TouchLocationState.Released, 135);
            Assert.Equal(new[] { new Vector2(35, 0) }, clicks);

            // Released outside the circle: no click.
            Touch(screen, TouchLocationState.Pressed, 130);
            // 160 maps to world 60, 30 units from the button centre, outside its radius of 8.
            Touch(screen, TouchLocationState.Released, 160);
            Assert.Single(clicks);

            // An expired sprite leaves its layer and its button hears no more touches.
            button.State = SpriteState.Expired;
            Touch(screen, TouchLocationState.Pressed, 130);
            Touch(screen, TouchLocationState.Released, 130);
            Assert.Single(clicks);
            // IsDown staying false shows the press never reached the removed button.
            Assert.False(button.Behavior<ButtonBehavior>().IsDown);
        }

        [Fact]
        public void CircleCollisionGivesNormalAndDepthAndHitsPointsInside()
        {
            var a = new TestSprite();
            var b = new TestSprite { Position = new Vector2(12, 0) };
            a.Collision = new CircleCollision(a);
            b.Collision = new CircleCollision(b);
            var normal = Vector2.Zero;
            var depth = 0.0f;

            // Centres 12 apart with radius 8 overlap; the normal points from a to b along +X.
            Assert.True(a.Collision.CollidingWith(b.Collision, ref normal, ref depth));
            Assert.Equal(Vector2.UnitX, normal);
            Assert.Equal(5.0f, depth);
            // Points closer than 8 to a's centre hit, and a point exactly 8 away does not.
            Assert.True(a.Collision.CollidingWith(new Vector2(0, 7.9f)));
            Assert.False(a.Collision.CollidingWith(new Vector2(0, 8)));

            b.Position = new Vector2(16, 0);
            // At 16 apart the circles only touch, which does not count.
            Assert.False(a.Collision.CollidingWith(b.Collision, ref normal, ref depth));
            b.Position = Vector2.Zero;
            // With b.State set to 0, even coinciding circles are not reported.
            b.State = 0;
            Assert.False(a.Collision.CollidingWith(b.Collision, ref normal, ref depth));
        }

        [Fact]
        public void AccelerationMovesAndTurnsTheSprite()
        {
            var sprite = new TestSprite();
            var linear = new AccellerationBehavior(sprite);
            var angular = new AngularAccellerationBehavior(sprite);
            sprite.Add(linear);
            sprite.Add(angular);
            linear.Acceleration = new Vector2(4, 0);
            angular.RotationalAcceleration = 2;

            sprite.Update();
            sprite.Update();
            // Each 0.25 s update adds acceleration times time to velocity, then velocity times
            // time to position: velocity 1 then 2, position 0.25 then 0.25 + 0.5 = 0.75; rotation
            // goes the same way, 0.125 + 0.25 = 0.375.
            Assert.Equal(new Vector2(2, 0), linear.Velocity);
            Assert.Equal(new Vector2(0.75f, 0), sprite.Position);
            Assert.Equal(1, angular.RotationalVelocity);
            Assert.Equal(0.375f, sprite.Rotation);
        }

        [Fact]
        public void FadeMovesTheColourToTheTargetAndStopHaltsIt()
        {
            var sprite = new TestSprite { Color = Color.Black };
            var fade = new FadeBehavior(sprite, Color.White, 1.0f);
            sprite.Add(fade);
            sprite.Update();
            // The fade does nothing until Fade is called.
            Assert.Equal(Color.Black, sprite.Color);

            fade.Fade();
            sprite.Update();
            // One 0.25 s step of a 1 s fade moves a quarter of the way from black, 63 in each
            // colour channel; five more updates end exactly on white.
            Assert.Equal(new Color(63, 63, 63, 255), sprite.Color);
            for (int i = 0; i < 5; i++)
            {
                sprite.Update();
            }
            Assert.Equal(Color.White, sprite.Color);

            sprite.Color = Color.Black;
            fade.Fade();
            sprite.Update();
            // Stop after one step leaves the colour where that step put it.
            fade.Stop();
            sprite.Update();
            Assert.Equal(new Color(63, 63, 63, 255), sprite.Color);
        }

        [Fact]
        public void QueuedActionsWaitForThePreviousOrRunConcurrently()
        {
            var sprite = new TestSprite();
            var actions = new ActionsBehavior(sprite);
            sprite.Add(actions);
            var first = new StepAction { Length = 2 };
            var concurrent = new StepAction { Length = 1, Concurrence = Action.ActionConcurrence.Concurrent };
            var waiting = new StepAction { Length = 1 };
            actions.AddAction(first);
            actions.AddAction(concurrent);
            actions.AddAction(waiting);

            sprite.Update();
            sprite.Update();
            // Concurrent runs alongside first, while waiting waits for the actions before it:
            // after two updates first has run 2 steps and expired, concurrent 1, waiting none.
            Assert.Equal(new[] { 2, 1, 0 }, new[] { first.Steps, concurrent.Steps, waiting.Steps });

            sprite.Update();
            sprite.Update();
            // By the fourth update waiting has run once and expired, and the expired actions are
            // not stepped again.
            Assert.Equal(new[] { 2, 1, 1 }, new[] { first.Steps, concurrent.Steps, waiting.Steps });
        }

        [Fact]
        public void TimerFiresOnceOrRepeatsUntilStopped()
        {
            int once = 0, repeat = 0;
            var onceTimer = new Timer(() => once++, Timer.Mode.Once, 0.5f);
            var repeatTimer = new Timer(() => repeat++, Timer.Mode.Repeat, 0.5f);
            // An Update before Start fires nothing.
            onceTimer.Update();
            onceTimer.Start();
            repeatTimer.Start();

            onceTimer.Update();
            repeatTimer.Update();
            Assert.Equal(0, once);
            // Six 0.25 s updates after Start make 1.5 s: the Once timer fires at 0.5 s only, the
            // Repeat timer at 0.5, 1.0 and 1.5 s.
            for (int i = 0; i < 5; i++)
            {
                onceTimer.Update();
                repeatTimer.Update();
            }
            Assert.Equal(1, once);
            Assert.Equal(3, repeat);

            // After Stop the repeating timer no longer fires.
            repeatTimer.Stop();
            repeatTimer.Update();
            repeatTimer.Update();
            Assert.Equal(3, repeat);
        }

        [Fact]
        public void MultiFrameSpriteStepsThroughItsFramesAndLoops()
        {
            var sprite = new Frames();
            var seen = new List<int>();
            // Changed from 0.25 to 0.1 s; the constructor sets it back for other tests.
            VellaViaBase.ElapsedGameTimeSeconds = 0.1f;
            for (int i = 0; i < 7; i++)
            {
                sprite.Update();
                seen.Add(sprite.SourceRectangle.Value.X);
            }

            // Frame 0 holds for two updates and frame 1 for three, then the animation loops back
            // to frame 0.
            Assert.Equal(new[] { 0, 0, 1, 1, 1, 0, 0 }, seen);
        }
    }

    [Collection("Game")]
    public class VellaViaCoreDrawingTests
    {
        private readonly GameFixture m_fixture;

        public VellaViaCoreDrawingTests(GameFixture fixture)
        {
            m_fixture = fixture;
        }

        [Fact]
        public void GameLoopHandsOnMessagesAndFrameTime()
        {
            int delivered = 0;
            // Registered on the shared singleton queue, which RunOneFrame is expected to handle.
            MessageQueue.Instance.AddMessageHandler(100, m => delivered++);
            MessageQueue.Instance.EnqueueMessage(100);
            // Zeroed so the assertion shows the frame itself set a new frame time.
            VellaViaBase.ElapsedGameTimeSeconds = 0;

            m_fixture.Game.RunOneFrame();
            Assert.Equal(1, delivered);
            Assert.True(VellaViaBase.ElapsedGameTimeSeconds > 0);
        }

        [Fact]
        public void IndicatorSpriteMakesACentredCrosshair()
        {
            var indicator = new IndicatorSprite();
            // A sprite still waiting for its layer's first Update gets its content too.
            var layer = new Layer("Indicators");
            layer.AddSprite(indicator);
            layer.LoadContent();
            var pixels = new Color[16 * 16];
            indicator.Texture.GetData(pixels);

            // Pixels are row-major, so pixels[6] to pixels[9] cross the vertical bar along row 0
            // and pixels[k * 16] step down column 0.
            Assert.Equal(new Vector2(8, 8), indicator.Origin);
            Assert.Equal(Color.White, pixels[0]);
            // Both bars are two texels wide and straddle the origin: columns 7-8 and rows 7-8.
            Assert.Equal(new[] { Color.White, Color.Black, Color.Black, Color.White }, new[] { pixels[6], pixels[7], pixels[8], pixels[9] });
            Assert.Equal(new[] { Color.White, Color.Black, Color.Black, Color.White }, new[] { pixels[6 * 16], pixels[7 * 16], pixels[8 * 16], pixels[9 * 16] });
            Assert.Equal(Color.White, pixels[15 * 16 + 15]);
        }

        [Fact]
        public void ScreenLogShowsTheLastLinesAtTheTopLeft()
        {
            // Log is static, so MaxLines is set back to 40 right after reading the frame, before
            // any assertion can fail and leave it at 2.
            VellaViaBase.Log.MaxLines = 2;
            VellaViaBase.Log.Log("first");
            VellaViaBase.Log.Log("{0}", "second");
            VellaViaBase.Log.Log("third");
            m_fixture.Game.RunOneFrame();

            var pixels = new Color[60 * 60];
            m_fixture.Game.GraphicsDevice.GetBackBufferData(new Rectangle(0, 0, 60, 60), pixels, 0, pixels.Length);
            // Rows of the top-left 60 by 60 pixels holding any bright red pixel; with at most two
            // lines shown, the lowest such row falls between 20 and 40.
            var rowsWithText = Enumerable.Range(0, 60).Where(y => pixels.Skip(y * 60).Take(60).Any(c => c.R > 200)).ToList();
            VellaViaBase.Log.MaxLines = 40;

            Assert.NotEmpty(rowsWithText);
            Assert.InRange(rowsWithText.Last(), 20, 40);
        }
    }
}
