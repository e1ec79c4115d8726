/*
 * Builds the scene's activity pages in code: each page method creates the page component through
 * Activity, hangs named child objects under it with the Node, Sprite, Label, Texture and Collider
 * helpers, and stores the resulting components in the page's public fields. Shared pieces, namely
 * the letter cube, the curtain, the navigation buttons and the bowling ball, come from small
 * static builders that several pages call. The prefab builders return template objects that are
 * handed to pages and managers through their prefab fields. Most rows and grids follow from one
 * formula on a loop index rather than from listed positions.
 */
using System.Collections.Generic;
using Assets.FenvilorLib.Unity3D.HandHint.Drag;
using Assets.FenvilorLib.Unity3D.HandHint.Swipe;
using Assets.FenvilorLib.Unity3D.HandHint.Tap;
using Assets.FenvilorLib.Unity3D.Input;
using Assets.FenvilorLib.Unity3D.Layout;
using Assets.FenvilorLib.Unity3D.Pages;
using Assets.Scripts.Pages;
using Assets.Scripts.Pages.Bowling;
using Assets.Scripts.Pages.BuildBlocks;
using Assets.Scripts.Pages.FerrisWheel;
using Assets.Scripts.Pages.IdentifyVowel;
using Assets.Scripts.Pages.MakeWords;
using Assets.Scripts.Pages.WackMole;
using Assets.Scripts.Pages.PopLetterBubbles;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.UI;

namespace Phonics.Example
{
    /// <summary> The eight activity pages of the scene. </summary>
    public partial class Scene
    {
        /// <summary>
        /// Letter-sounds page: a swipeable cube, a curtain, tap and swipe hints, a slider with
        /// text, and one hidden balloon per letter.
        /// </summary>
        private PageBase LearnSounds()
        {
            var page = Activity<LearnSoundsPage>("LearnSoundsPage", 5);
            var go = page.gameObject;
            NavigationButtons(page);
            page.BackPanel = Node(go, "BackPanel").AddComponent<UIPanel>();
            page.TouchReporter = go.AddComponent<PointerManipulationReporter>();
            // The touch region sits at y -40, the same offset the Cube builder gives its Table, so
            // the 600 by 520 box is centred on the cube.
            page.CubeTouchRegion = Node(go, "CubeRegion", 0, -40).AddComponent<BoxCollider2D>();
            page.CubeTouchRegion.size = new Vector2(600, 520);
            page.Baloons = new List<GameObject>();
            // Char arithmetic gives each balloon a column: 'a' lands at x -600 and each next
            // letter 48 further on, so 'z' is at -600 + 25 * 48 = 600. All 26 start inactive and
            // are kept in alphabet order in Baloons.
            for (var letter = 'a'; letter <= 'z'; letter++)
            {
                var balloon = Sprite(go, "Balloon_" + letter, "baloon_" + letter, -600 + (letter - 'a') * 48, 250, 44, 70, 5).gameObject;
                balloon.SetActive(false);
                page.Baloons.Add(balloon);
            }
            page.Cube3D = Cube(go);
            page.Curtan = Curtain(go);
            page.HintHandNext = Hand<TapHandHint>(go, "HintHandNext");
            page.CubeHandHint = Hand<SwipeHandHint>(go, "CubeHandHint");
            page.Slider = Node(go, "Slider").AddComponent<Slider>();
            page.Text = Node(page.Slider.gameObject, "Text").AddComponent<Text>();
            return page;
        }

        /// <summary> The letter cube on its table, with the four faces: near 1, right 2, far 3, left 4. </summary>
        private static Cube3D Cube(GameObject parent)
        {
            // The layout node holds the table, the stand and the camera, while the four faces are
            // children of the cube node under the table; RootLayout and Table are stored so the
            // cube can reach the nodes above it.
            var layout = Node(parent, "CubeLayout");
            var table = Node(layout, "Table", 0, -40);
            var cube = Node(table, "Cube").AddComponent<Cube3D>();
            cube.RootLayout = layout;
            cube.Table = table;
            // The stand sits at y -300, below the table, and only its transform is kept.
            cube.Stand = Sprite(layout, "Stand", "stand", 0, -300, 600, 120, 3).transform;
            cube.Camera = Node(layout, "CubeCamera").AddComponent<Camera>();
            cube.NearFace = Face(cube, "NearFace", "1");
            cube.RightFace = Face(cube, "RightFace", "2");
            cube.FarFace = Face(cube, "FarFace", "3");
            cube.LeftFace = Face(cube, "LeftFace", "4");
            return cube;
        }

        /// <summary>
        /// Each face gets its own child node with a MeshRenderer as its view; suffix is the digit
        /// string passed by Cube, kept in Sufix.
        /// </summary>
        private static CubeFace Face(Cube3D cube, string name, string suffix)
        {
            var go = Node(cube.gameObject, name);
            var face = go.AddComponent<CubeFace>();
            face.View = go.AddComponent<MeshRenderer>();
            face.Sufix = suffix;
            return face;
        }

        private static Curtan Curtain(GameObject parent)
        {
            // The curtain is a 1280 by 800 sprite centred on the page, the same size as the window
            // Host sets, with 800 as its opened height; MakeWords moves it after calling this.
            var curtain = Sprite(parent, "Curtain", "curtain", 0, 0, 1280, 800, 40).gameObject.AddComponent<Curtan>();
            curtain.OpenedYPosition = 800;
            return curtain;
        }

        /// <summary>
        /// Both buttons sit on the bottom row at y -320, mirrored at x -560 and 560; every page
        /// that calls this gets its NextButton and PrevButton here.
        /// </summary>
        private static void NavigationButtons(GamePageBase page)
        {
            page.NextButton = Button(page.gameObject, "NextButton", "next_normal", 560, -320, 120, 120, 30);
            page.PrevButton = Button(page.gameObject, "PrevButton", "prev_normal", -560, -320, 120, 120, 30);
        }

        /// <summary>
        /// Letter-blocks page: the same cube and curtain as LearnSounds, a row of 26 lamps, and a
        /// tray of stickers to drag onto the cube.
        /// </summary>
        private PageBase BuildLetterBlocks()
        {
            var page = Activity<BuildLetterBlocksPage>("BuildLetterBlocksPage", 5);
            var go = page.gameObject;
            NavigationButtons(page);
            page.BackPanel = Node(go, "BackPanel").AddComponent<UIPanel>();
            page.TouchReporter = go.AddComponent<PointerManipulationReporter>();
            // Unlike LearnSounds, this region is centred at y 60 and is 500 by 360, so it does not
            // share the table's -40 offset.
            page.CubeTouchRegion = Node(go, "CubeRegion", 0, 60).AddComponent<BoxCollider2D>();
            page.CubeTouchRegion.size = new Vector2(500, 360);
            page.LampsManager = Node(go, "Lamps").AddComponent<LampsManager>();
            page.LampsManager.Lamps = new List<UISprite>();
            // Lamps use the balloon formula, x = -600 + (letter - 'a') * 48, but at y 340 and all
            // starting on the lamp_off sprite; index 0 is 'a' and index 25 is 'z'.
            for (var letter = 'a'; letter <= 'z'; letter++)
            {
                page.LampsManager.Lamps.Add(Sprite(page.LampsManager.gameObject, "Lamp_" + letter, "lamp_off", -600 + (letter - 'a') * 48, 340, 40, 40, 5));
            }
            page.Cube3D = Cube(go);
            page.Curtan = Curtain(go);
            page.GameLayout = Node(go, "GameLayout").AddComponent<Scaler>();
            // AnswersManager sits under the GameLayout Scaler rather than directly under the page,
            // so its answer container follows that scaler.
            page.AnswersManager = Node(page.GameLayout.gameObject, "Answers").AddComponent<AnswersManager>();
            page.AnswersManager.AnswerContainer = Node(page.AnswersManager.gameObject, "AnswerContainer", 0, -290);
            page.AnswersManager.AnswersSetPrefab = AnswersSetPrefab();
            // NextSetOffset is 1400 along x, more than the 1280 width of the curtain and window.
            page.AnswersManager.NextSetOffset = new Vector2(1400, 0);
            page.NextButtonHandHint = Hand<TapHandHint>(go, "NextButtonHandHint");
            page.TurnCubeHandHint = Hand<SwipeHandHint>(go, "TurnCubeHandHint");
            page.DragStickerHandHint = Hand<DragHandHint>(go, "DragStickerHandHint");
            return page;
        }

        /// <summary> A tray of four stickers; each sticker's picture and collider sit on its own object. </summary>
        private static GameObject AnswersSetPrefab()
        {
            // The prefab is built once and handed to AnswersManager; the order of Answers matches
            // creation order, Answer1 to Answer4.
            var prefab = Prefab("AnswersSet");
            var set = prefab.AddComponent<AnswersSet>();
            set.Answers = new List<CubeAnswer>();
            for (var i = 0; i < 4; i++)
            {
                // Stickers at x -450 + i * 300 give -450, -150, 150 and 450, 300 apart; the
                // texture name is null, so each starts with no picture, and the collider below
                // matches the 200 by 200 picture.
                var view = Texture(prefab, "Answer" + (i + 1), null, -450 + i * 300, 0, 200, 200, 8);
                var answer = view.gameObject.AddComponent<CubeAnswer>();
                answer.View = view;
                answer.BoxCollider = Collider(view.gameObject, 200, 200);
                set.Answers.Add(answer);
            }
            return prefab;
        }

        /// <summary>
        /// Bubble-popping page: a factory of rising bubbles, a bottle with a 30-second duration, a
        /// pause button and two walls; no navigation buttons are added.
        /// </summary>
        private PageBase PopLetterBubbles()
        {
            var page = Activity<PopLetterBubblesPage>("PopLetterBubblesPage", 3);
            var go = page.gameObject;
            var layout = Node(go, "GameLayout").AddComponent<Scaler>();
            var factory = Node(go, "BubbleFactory").AddComponent<BubbleFactory>();
            page.BubbleFactory = factory;
            // The factory gets the GameLayout scaler and puts its bubbles under the Bubbles child
            // of that scaler, so bubble objects share its transform.
            factory.GameLayout = layout;
            factory.BubblesLayout = Node(layout.gameObject, "Bubbles");
            factory.BubblePrefab = BubblePrefab();
            factory.MinYSpeed = 170;
            factory.MaxYSpeed = 220;
            factory.correctRateDEBUG = 4;
            factory.BubbleSize = 1;
            // Each tuning label is built under its own slider node; the loop below deactivates
            // that node, label.transform.parent, so all four start hidden while staying in the
            // hierarchy.
            factory.Rate = Label(Node(factory.gameObject, "RateSlider"), "Rate", string.Empty, 0, 0, 1);
            factory.Speed = Label(Node(factory.gameObject, "SpeedSlider"), "Speed", string.Empty, 0, 0, 1);
            factory.Correct = Label(Node(factory.gameObject, "CorrectSlider"), "Correct", string.Empty, 0, 0, 1);
            factory.Size = Label(Node(factory.gameObject, "SizeSlider"), "Size", string.Empty, 0, 0, 1);
            foreach (var label in new[] { factory.Rate, factory.Speed, factory.Correct, factory.Size })
            {
                label.transform.parent.gameObject.SetActive(false);
            }
            factory.ShowSlidersButton = Node(factory.gameObject, "ShowSlidersButton").AddComponent<UIButtonLockable>();
            page.Bottle = Node(go, "Bottle", 520, -200).AddComponent<Bottle>();
            // Colored and Water have the same 160 by 300 size and position; the last argument is 6
            // for the colored bottle and 5 for the water, following the layer numbering used
            // throughout.
            page.Bottle.ColoredLayout = Texture(page.Bottle.gameObject, "Colored", "Images/Bubbles/bottle", 0, 0, 160, 300, 6);
            page.Bottle.Water = Texture(page.Bottle.gameObject, "Water", "Images/Bubbles/water", 0, 0, 160, 300, 5);
            page.Bottle.DurationSec = 30;
            // Button returns the button's GameObject; both the simple button and the image
            // switcher are added to it, and the switcher is pointed at the UISprite already on
            // that object so it can swap between the normal and pressed sprite names.
            var pause = Button(go, "PauseButton", "button_pause_normal", 560, 320, 120, 120, 30);
            page.ButtonPause = pause.AddComponent<UIButtonSimple>();
            var image = pause.AddComponent<UIImageButtonSimple>();
            image.TargetUiSprite = pause.GetComponent<UISprite>();
            image.NormalSpriteName = "button_pause_normal";
            image.PressedSpriteName = "button_pause_pressed";
            // The walls are bare nodes at the page origin.
            page.LeftWall = Node(go, "LeftWall");
            page.RightWall = Node(go, "RightWall");
            return page;
        }

        /// <summary> A bubble: its picture, letter, star, splash layers and a round collider that hears the taps. </summary>
        private static GameObject BubblePrefab()
        {
            // The background is 120 across and the CircleCollider2D radius is 60, so the tap area
            // matches the drawn bubble; the splash layers are 140, wider than the bubble.
            var prefab = Prefab("Bubble");
            var bubble = prefab.AddComponent<Bubble>();
            bubble.BubbleLayout = prefab.transform;
            bubble.Background = Sprite(prefab, "Background", null, 0, 0, 120, 120, 10);
            bubble.Label = Label(prefab, "Label", string.Empty, 0, 0, 11);
            bubble.Star = Sprite(prefab, "Star", null, 0, 0, 80, 80, 11);
            bubble.SplashLayers = new List<UISprite>();
            // Three splash layers named bubble_splash_0_0 to bubble_splash_0_2, all at layer 12
            // like the colored splash.
            for (var i = 0; i < 3; i++)
            {
                bubble.SplashLayers.Add(Sprite(prefab, "Splash" + i, "bubble_splash_0_" + i, 0, 0, 140, 140, 12));
            }
            bubble.ColoredSplashLayer = Sprite(prefab, "ColoredSplash", "bubble_splash_colored", 0, 0, 140, 140, 12);
            bubble.CircleCollider2D = prefab.AddComponent<CircleCollider2D>();
            bubble.CircleCollider2D.radius = 60;
            bubble.EventListener = prefab.AddComponent<UIEventListener>();
            return prefab;
        }

        /// <summary>
        /// Word-building page: a picture to answer, places and pieces under a scaler, a curtain
        /// over the picture, and two hands that move between two heights.
        /// </summary>
        private PageBase MakeWords()
        {
            var page = Activity<MakeWordsPage>("MakeWordsPage", 5);
            var go = page.gameObject;
            NavigationButtons(page);
            page.PointerManipulationReporter = go.AddComponent<PointerManipulationReporter>();
            page.GameLayout = Node(go, "GameLayout").AddComponent<Scaler>();
            page.Answer = Texture(page.GameLayout.gameObject, "Answer", null, 0, 120, 256, 256, 2);
            // The Collider result is not stored; it only gives the 256 by 256 answer picture a hit
            // area.
            Collider(page.Answer.gameObject, 256, 256);
            page.PlacesLayout = Node(page.GameLayout.gameObject, "Places");
            page.PiecesLayout = Node(page.GameLayout.gameObject, "Pieces");
            page.PiecePrefab = PiecePrefab();
            page.Curtan = Curtain(go);
            // Curtain placed it at y 0 with an opened height of 800; here it moves to y 120, equal
            // to ClosedYPosition and to the Answer picture, so it starts closed over that picture
            // and opens 400 higher at 520.
            page.Curtan.transform.localPosition = new Vector3(0, 120);
            page.Curtan.ClosedYPosition = 120;
            page.Curtan.OpenedYPosition = 520;
            // The node starts at y -520, equal to BottomYPosition, so the hands begin at their
            // lower bound; TopYPosition -300 is 220 above.
            page.Hands = Node(go, "Hands", 0, -520).AddComponent<Hands>();
            page.Hands.BottomYPosition = -520;
            page.Hands.TopYPosition = -300;
            page.Hands.Views = new List<UISprite>
            {
                Sprite(page.Hands.gameObject, "LeftHand", "Hand_1", -300, 0, 200, 200, 45),
                Sprite(page.Hands.gameObject, "RightHand", "Hand_1", 300, 0, 200, 200, 45)
            };
            page.NextButtonHandHint = Hand<TapHandHint>(go, "NextButtonHandHint");
            // An atlas prefab with an empty UIAtlas is registered with Player under the puzzle
            // pieces' atlas path.
            var atlas = Prefab("MakeWordsPieces Atlas");
            atlas.AddComponent<UIAtlas>();
            Player.RegisterPrefab("Images/MakeWords/PuzzlePieces/MakeWordsPieces Atlas", atlas);
            return page;
        }

        /// <summary> A jigsaw piece: its three layers, its letter, its collider and the rope it hangs on. </summary>
        private static GameObject PiecePrefab()
        {
            // Layers go Colored 21, Shadow 22, Foreground 23, then the label at 24, with the rope
            // at 11 under them all; the collider is 350 wide, 10 less than the layers, and the
            // rope's y 125 is half the 250 height, the top edge.
            var prefab = Prefab("Piece");
            var piece = prefab.AddComponent<Piece>();
            piece.ColoredLayer = Sprite(prefab, "Colored", null, 0, 0, 360, 250, 21);
            piece.ShadowLayer = Sprite(prefab, "Shadow", null, 0, 0, 360, 250, 22);
            piece.ForegroundLayer = Sprite(prefab, "Foreground", null, 0, 0, 360, 250, 23);
            piece.Label = Label(prefab, "Label", string.Empty, 0, 0, 24);
            piece.BoxCollider = Collider(prefab, 350, 250);
            piece.Rope = Sprite(prefab, "Rope", "rope", 0, 125, 8, 2, 11);
            return prefab;
        }

        /// <summary>
        /// Bowling page: three answers each with a lane below it, a stack of five cards, the
        /// current ball and three spare balls.
        /// </summary>
        private PageBase Bowling()
        {
            var page = Activity<BowlingPage>("BowlingPage", 5);
            var go = page.gameObject;
            page.ManipulationReporter = go.AddComponent<PointerManipulationReporter>();
            page.GameDisplay = Sprite(go, "GameDisplay", "0", 540, 320, 80, 100, 5);
            for (var i = 0; i < 3; i++)
            {
                // Answers and lanes share x -350, 0 and 350; answers sit at y 260 and their lanes
                // at y 90 beneath them.
                var answer = Node(go, "Answer" + (i + 1), -350 + i * 350, 260).AddComponent<Answer>();
                // View and _boxCollider are passed as strings, so a rename of those members on
                // Answer is not caught when compiling; the same holds for the Card members below.
                Set(answer, "View", Texture(answer.gameObject, "Picture", null, 0, 0, 200, 200, 4));
                Set(answer, "_boxCollider", Collider(answer.gameObject, 200, 200));
                answer.Shutter = Texture(answer.gameObject, "Shutter", "Images/Bowling/shutter", 0, 0, 210, 210, 6);
                // The shutter is 210, 10 larger than the 200 picture, with 220 as its opened
                // height.
                answer.OpenedShutterYPosition = 220;
                page.Answers.Add(answer);
                var lane = Node(go, "Lane" + (i + 1), -350 + i * 350, 90).AddComponent<BallTargetPosition>();
                lane.BoxCollider = Collider(lane.gameObject, 240, 120);
                lane.Answer = answer;
                // BallAngle 30 - i * 30 gives 30, 0 and -30 for the left, middle and right lanes;
                // each lane also keeps a link to the answer above it.
                lane.BallAngle = 30 - i * 30;
                page.TargetPositions.Add(lane);
            }
            // One collider covers the whole 260 by 200 stack at (-450, -250); the cards themselves
            // get none.
            page.CardsBoxCollider = Collider(Node(go, "Cards", -450, -250), 260, 200);
            for (var i = 0; i < 5; i++)
            {
                var card = Node(page.CardsBoxCollider.gameObject, "Card" + (i + 1)).AddComponent<Card>();
                // Each card's layout shifts by i * 4 on both axes and its picture layer is 10 + i
                // * 2, so Card1 is at (0, 0) on 10 and Card5 at (16, 16) on 18, the highest; Depth
                // counts 1 to 5.
                var layout = Node(card.gameObject, "Layout", i * 4, i * 4);
                Set(card, "CardLayout", layout);
                Set(card, "View", Texture(layout, "Picture", null, 0, 0, 240, 180, 10 + i * 2));
                card.Depth = i + 1;
                page.Cards.Add(card);
            }
            // BallStartPosition matches the (0, -300) node of the current ball.
            page.BallStartPosition = new Vector2(0, -300);
            page.CurrentBall = Ball(go, "Ball", 0, -300);
            for (var i = 0; i < 3; i++)
            {
                // Spare balls sit at x 360, 450 and 540, y -330, 90 apart.
                page.BallsFromBox.Add(Ball(go, "SpareBall" + (i + 1), 360 + i * 90, -330));
            }
            // Five colors: blue, black, white, then red and green given as RGBA components.
            page.BallsColors = new List<Color> { Color.blue, Color.black, Color.white, new Color(1, 0, 0, 1), new Color(0, 1, 0, 1) };
            return page;
        }

        private static Ball Ball(GameObject parent, string name, float x, float y)
        {
            // The root node is both the ball object and its RootLayout; the shadow sits 10 lower
            // than the other 120-wide layers and is the lowest at 2.
            var go = Node(parent, name, x, y);
            var ball = go.AddComponent<Ball>();
            ball.RootLayout = go;
            ball.ScaleCoeff = 0.5f;
            ball.Shadow = Sprite(go, "Shadow", "ball_shadow", 0, -10, 120, 120, 2);
            ball.ColoredLayout = Sprite(go, "Colored", "ball", 0, 0, 120, 120, 3);
            ball.Design = Sprite(go, "Design", "Design_1", 0, 0, 120, 120, 4);
            ball.Lightning = Sprite(go, "Lightning", "ball_lightning", 0, 0, 120, 120, 5);
            return ball;
        }

        /// <summary>
        /// Ferris-wheel page: six cabins on a wheel, six kids on the ground, and a tap hint.
        /// </summary>
        private PageBase FerrisWheel()
        {
            var page = Activity<FerrisWheelPage>("FerrisWheelPage", 6);
            var go = page.gameObject;
            page.Wheel = Sprite(go, "Wheel", "wheel", 0, 60, 560, 560, 2).gameObject.AddComponent<Wheel>();
            for (var i = 0; i < 6; i++)
            {
                // Cabins go round in 60-degree steps from -90 degrees: -90, -30, 30, 90, 150, 210;
                // with radius 250, cabin 1 is at about (0, -250), the bottom, and cabin 4 at about
                // (0, 250), the top.
                var angle = (-90 + i * 60) * Mathf.Deg2Rad;
                var cabin = Sprite(page.Wheel.gameObject, "Cabin" + (i + 1), "cabin", 250 * (float)System.Math.Cos(angle), 250 * (float)System.Math.Sin(angle), 160, 120, 3).gameObject.AddComponent<Cabin>();
                cabin.BoxCollider = Collider(cabin.gameObject, 160, 120);
                cabin.Kid = Sprite(cabin.gameObject, "Kid", null, 0, 10, 80, 80, 4);
                // Prefix and Letter share a text node 30 below the cabin centre, 60 apart in x.
                var text = Node(cabin.gameObject, "Text", 0, -30);
                cabin.Prefix = Label(text, "Prefix", string.Empty, -20, 0, 5);
                cabin.Letter = Label(text, "Letter", string.Empty, 40, 0, 5);
                page.Cabins.Add(cabin);
            }
            for (var i = 0; i < 6; i++)
            {
                // (i < 3 ? -560 : 320) + i % 3 * 120 puts kids 1 to 3 at x -560, -440, -320 and
                // kids 4 to 6 at 320, 440, 560, all at y -260.
                var kid = Sprite(go, "Kid" + (i + 1), null, (i < 3 ? -560 : 320) + i % 3 * 120, -260, 110, 200, 10).gameObject.AddComponent<Kid>();
                // View reuses the UISprite made on the same object by the Sprite call above.
                kid.View = kid.GetComponent<UISprite>();
                kid.KidNumber = i + 1;
                // BoxCollider covers 110 by 120 of the 200-tall kid, while KidBoxCollider sits on
                // the Balloon child 130 above, which also carries the kid's label.
                kid.BoxCollider = Collider(kid.gameObject, 110, 120);
                kid.KidBoxCollider = Collider(Node(kid.gameObject, "Balloon", 0, 130), 90, 90);
                kid.Label = Label(kid.KidBoxCollider.gameObject, "Label", string.Empty, 0, 0, 11);
                page.Kids.Add(kid);
            }
            // The hand hint hangs under its own pivot node rather than directly under the page.
            page.HintHand = Hand<TapHandHint>(Node(go, "HintHandPivot"), "HintHand");
            return page;
        }

        /// <summary>
        /// Vowel page: ducks from a prefab, a water gun dragged along x, and a two-digit display.
        /// </summary>
        private PageBase IdentifyVowel()
        {
            var page = Activity<IdentifyVowelPage>("IdentifyVowelPage", 12);
            var go = page.gameObject;
            page.GameLayout = Node(go, "GameLayout").AddComponent<Scaler>();
            page.DuckSet = Node(page.GameLayout.gameObject, "Ducks", 0, 120).AddComponent<DuckSet>();
            // The duck prefab is a template; its View and Label are set here on the template
            // itself.
            page.DuckSet.DuckPrefab = Prefab("Duck");
            var duck = page.DuckSet.DuckPrefab.AddComponent<Duck>();
            duck.View = Sprite(duck.gameObject, "View", "Duck_1", 0, 0, 160, 160, 5);
            duck.Label = Label(duck.gameObject, "Label", string.Empty, 0, 20, 6);
            var gun = Sprite(page.GameLayout.gameObject, "WaterGun", "water_gun", 0, -260, 140, 200, 8).gameObject;
            page.WaterGun = gun.AddComponent<WaterGun>();
            page.WaterGun.BoxCollider = Collider(gun, 140, 200);
            // MinXPosition -600 and MaxXPosition 600 bound the gun's x; the jet sits 200 above the
            // gun's centre.
            page.WaterGun.MinXPosition = -600;
            page.WaterGun.MaxXPosition = 600;
            page.WaterGun.Jet = Sprite(gun, "Jet", "Jet_1", 0, 200, 40, 300, 7);
            page.WaterGun.HintHand = Hand<DragHandHint>(gun, "HintHand");
            page.GameDisplay = Node(go, "GameDisplay", 540, 300).AddComponent<GameDisplay>();
            // Tens and Units are 60 apart, at -30 and 30, both starting on the "0" sprite.
            page.GameDisplay.Tens = Sprite(page.GameDisplay.gameObject, "Tens", "0", -30, 0, 60, 90, 5);
            page.GameDisplay.Units = Sprite(page.GameDisplay.gameObject, "Units", "0", 30, 0, 60, 90, 5);
            return page;
        }

        /// <summary>
        /// Whack-a-mole page: a three-part word, a timer of ten lamps and nine moles in holes.
        /// </summary>
        private PageBase WackMole()
        {
            var page = Activity<WackMolePage>("WackMolePage", 3);
            var go = page.gameObject;
            page.ManipulationReporter = go.AddComponent<PointerManipulationReporter>();
            var word = Node(go, "Word", 0, 250);
            // Prefix, Middle and Suffix sit at x -80, 0 and 80 on a node at y 250.
            page.PrefixLabel = Label(word, "Prefix", string.Empty, -80, 0, 5);
            page.MiddleLabel = Label(word, "Middle", string.Empty, 0, 0, 5);
            page.SuffixLabel = Label(word, "Suffix", string.Empty, 80, 0, 5);
            page.Timer = Node(go, "Lamps", 0, 340).AddComponent<LampsTimer>();
            for (var i = 0; i < 10; i++)
            {
                // Lamps at x -270 + i * 60 run from -270 to 270; Index equals the lamp's place in
                // Timer.Lamps.
                var lamp = Sprite(page.Timer.gameObject, "Lamp" + (i + 1), "lamp", -270 + i * 60, 0, 50, 50, 5).gameObject.AddComponent<Lamp>();
                lamp.Index = i;
                lamp.Light = Sprite(lamp.gameObject, "Light", "lamp_light", 0, 0, 50, 50, 6);
                page.Timer.Lamps.Add(lamp);
            }
            for (var i = 0; i < 9; i++)
            {
                // A 3 by 3 grid: i % 3 picks the column x -400, 0, 400 and the integer i / 3 picks
                // the row y 60, -120, -300, so hole 5 (i = 4) is at (0, -120).
                var hole = Node(go, "Hole" + (i + 1), -400 + i % 3 * 400, 60 - i / 3 * 180);
                // Each mole starts at y -100, its MinYPosition, and can rise to 0; layers rise
                // with i, 10 to 18 for moles and 20 to 28 for labels, so every label is above
                // every mole, and the light at 9 is under them all.
                var mole = Sprite(hole, "Mole" + (i + 1), "mole", 0, -100, 140, 150, 10 + i).gameObject.AddComponent<Mole>();
                mole.MinYPosition = -100;
                mole.MaxYPosition = 0;
                mole.BoxCollider = Collider(mole.gameObject, 140, 150);
                mole.Label = Label(mole.gameObject, "Label", string.Empty, 0, 40, 20 + i);
                mole.Light = Sprite(mole.gameObject, "Light", "Light_Correct", 0, 0, 180, 200, 9);
                page.Moles.Add(mole);
            }
            return page;
        }
    }
}
