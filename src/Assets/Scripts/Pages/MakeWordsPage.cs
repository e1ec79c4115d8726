/*
 * Runs a word puzzle page: each word from Tasks.GetWords() is split into three or four letter
 * pieces that the child drags onto matching places. PreparePuzzles builds the pieces for the word
 * at _indexCurrentWord, PuzzlesAppear animates them in, and OnPointerManipulation grabs, drags and
 * snaps them from pointer events. When the last piece snaps, the pass count and the saved
 * next-word index are updated at once. The snap callback ShowFinishWordIfNeed then reveals the
 * answer picture, plays the word and starts the next-button hint. Navigation hooks load the piece
 * atlas and answer texture on entry and unload them on exit.
 */
using Assets.FenvilorLib.Unity3D;
using Assets.FenvilorLib.Unity3D.HandHint.Tap;
using Assets.FenvilorLib.Unity3D.Input;
using Assets.FenvilorLib.Unity3D.Layout;
using Assets.FenvilorLib.Unity3D.Pages;
using Assets.FenvilorLib.Unity3D.ResourcesHelpers;
using Assets.Scripts.Pages.MakeWords;
using Assets.FenvilorLib.Unity3D.StandardClassesExtended;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Assets.Scripts.Pages
{
    public class MakeWordsPage : RewardablePageBase
    {
        public PointerManipulationReporter PointerManipulationReporter;
        public UITexture Answer;
        public TapHandHint NextButtonHandHint;
        public Curtan Curtan;

        /// <summary>
        /// Word being assembled; its letters go to the pieces by index, and it names the answer
        /// image and the word sound.
        /// </summary>
        public string CurrentWord;

        public GameObject PiecePrefab;
        public GameObject PiecesLayout;
        public GameObject PlacesLayout;
        public Scaler GameLayout;
        public Hands Hands;

        /// <summary>
        /// Pieces of the current word, rebuilt by PreparePuzzles; the word is solved once every
        /// entry is snapped.
        /// </summary>
        public List<Piece> Pieces = new List<Piece>();

        [NonSerialized]
        public List<int> ThreePiecesTypes = new List<int> { 7, 6, 4 };

        [NonSerialized]
        public List<int> FourPiecesTypes = new List<int> { 1, 2, 3, 5 };

        [NonSerialized]
        public List<float> ThreePlacesXPosition = new List<float> { -360, 0, 356 };

        [NonSerialized]
        public List<float> FourPlacesXPosition = new List<float> { -501, -144, 173, 491 };

        /// <summary>
        /// Ten colors; PreparePuzzles shuffles a copy and takes the first entries in order, so the
        /// pieces of one word never share a color.
        /// </summary>
        private readonly List<Color> _piecesColors = new List<Color>
        {
            new Color32 (0x17, 0x9F, 0x00, 0xFF),
            new Color32 (0x00, 0x63, 0xC7, 0xFF),
            new Color32 (0xFF, 0xBF, 0x00, 0xFF),
            new Color32 (0x00, 0x63, 0x00, 0xFF),
            new Color32 (0x17, 0x00, 0xA7, 0xFF),
            new Color32 (0xCE, 0x00, 0x00, 0xFF),
            new Color32 (0xC7, 0x27, 0xA4, 0xFF),
            new Color32 (0x00, 0x96, 0xEA, 0xFF),
            new Color32 (0x68, 0x34, 0xB9, 0xFF),
            new Color32 (0xFF, 0x6F, 0x00, 0xFF)
        };

        /// <summary>
        /// Six start positions, shuffled per word like the colors; taking only the first three or
        /// four keeps every piece at a different spot.
        /// </summary>
        private readonly List<Vector3> _startPositions = new List<Vector3>
        {
            new Vector3 (-0.84f, 0, 0),
            new Vector3 (0.0f, 0.0f, 0),
            new Vector3 (0.84f, 0.0f, 0),
            new Vector3 (-0.84f, 0.6f, 0),
            new Vector3 (0.0f, 0.6f, 0),
            new Vector3 (0.84f, 0.6f, 0)
        };

        public float PlacesYPosition = -278;

        private Vector2 _dragAndDropDelta;
        /// <summary>
        /// Holds the Id of the pointer that grabbed the active piece, not a list index.
        /// </summary>
        private int _indexOfActiveTouch;
        /// <summary>
        /// Position in _allWords; it is copied from and written back to the options'
        /// MakeWords_WordToOpenIndex.
        /// </summary>
        private int _indexCurrentWord;
        private List<string> _allWords = new List<string>();
        private OptionsProvider _options;
        /// <summary>
        /// Piece being dragged, or null when none is held; OnPointerManipulation branches on this.
        /// </summary>
        private Piece _activePiece;
        /// <summary>
        /// Last grabbed piece, kept after release; only its snap callback can start the finish
        /// sequence.
        /// </summary>
        private Piece _lastActivePiece;
        /// <summary>
        /// Horizontal scale of GameLayout, read once in Start and used to turn screen positions
        /// into layout units.
        /// </summary>
        private float _scaleCoeff;
        private RepeatHint _nextButtonHintHand;
        private Texture2D _texture;

        protected override void Awake()
        {
            base.Awake();

            _allWords = Tasks.GetWords();

            _options = new OptionsProvider();

            // The repeat hint is built once here; afterwards it is only started and stopped.
            InitRepeatNextButtonHintHand();
        }

        protected override void Start()
        {
            base.Start();

            PointerManipulationReporter.Manipulated += OnPointerManipulation;
            _scaleCoeff = GameLayout.transform.localScale.x;

            // Tapping the answer picture replays the word, but SoundWord ignores taps until the
            // word is solved.
            Answer.gameObject.AddComponent<UIButtonSimple>().Click += (sender, args) => SoundWord();
        }

        private void SoundWord()
        {
            if (IsTaskSolved())
            {
                Application.AppMediaPlayer.SoundItem("words/" + CurrentWord);
            }
        }

        /// <summary>
        /// With no piece held, any down or move pointer can grab the topmost free piece under it.
        /// Once a piece is held, only its own pointer's events move it, until release or snap.
        /// </summary>
        private void OnPointerManipulation(object sender, List<Pointer> pointers)
        {
            if (_activePiece == null)
            {
                foreach (Pointer pointer in pointers.Where(p => p.Action == PointerActionEnum.Down || p.Action == PointerActionEnum.Move))
                {
                    Vector2 touchPosition = GetScaledCentredPosition(pointer);

                    // Only pieces that are not snapped and have arrived from their entry animation
                    // can be grabbed. Ordering by BaseDepth makes the top piece win where pieces
                    // overlap.
                    Piece downedPiece = Pieces.Where(p => !p.IsSnapped && p.IsArrived).OrderByDescending(p => p.BaseDepth).FirstOrDefault(p => p.IsNearly(touchPosition));
                    if (downedPiece != null)
                    {
                        HideNextPrevButtons();
                        _activePiece = _lastActivePiece = downedPiece;
                        _indexOfActiveTouch = pointer.Id;
                        // Keeps the grab offset so the piece does not jump to the finger; a piece
                        // at (100, 50) grabbed at (90, 40) gives delta (10, 10).
                        _dragAndDropDelta = (Vector2)downedPiece.transform.localPosition - touchPosition;
                        UpPiece(_activePiece);
                    }
                }

                return;
            }

            // The held piece's pointer must be in every event batch while dragging; a batch
            // without it throws.
            Pointer activePointer = pointers.FirstOrDefault(p => p.Id == _indexOfActiveTouch);
            if (activePointer == null)
            {
                throw new ArgumentNullException("activePointer", "Active pointer is null.");
            }

            // Release leaves the piece where it is, unsnapped, and brings back the navigation
            // buttons that were hidden when it was grabbed.
            if (activePointer.Action == PointerActionEnum.Up)
            {
                ShowNextPrevButtons();
                _activePiece = null;
                return;
            }

            // The piece follows the pointer until it comes near its own target position.
            _activePiece.MoveTo(GetScaledCentredPosition(activePointer) + _dragAndDropDelta, _scaleCoeff);
            if (_activePiece.IsNearly(_activePiece.TargetPosition))
            {
                // The snap calls ShowFinishWordIfNeed when done. Clearing _activePiece at once
                // means further events from this pointer are handled as a new grab attempt.
                _activePiece.SnapOnTargetPosition(ShowFinishWordIfNeed);
                _activePiece = null;

                // Bookkeeping for a solved word happens here immediately, while the visual finish
                // waits for the snap callback.
                if (IsTaskSolved())
                {
                    PiecesLayout.transform.parent = GameLayout.transform;
                    IncreasePassedLevelCount();

                    if (NeedShowAchivement)
                    {
                        MakeNavigationButtonsGray();
                        RewardsDataManager.Instance.TryWinDecoration(GetType());
                    }

                    // Saves the word to open next, wrapping to the first; with 10 words, solving
                    // index 9 stores 0.
                    if (_indexCurrentWord + 1 >= _allWords.Count)
                    {
                        _options.MakeWords_WordToOpenIndex = 0;
                    }
                    else
                    {
                        _options.MakeWords_WordToOpenIndex = _indexCurrentWord + 1;
                    }
                }
            }
        }

        /// <summary>
        /// Called as each piece finishes snapping. The finish runs only when the word is solved and
        /// this is the piece dropped last, so it runs once per word.
        /// </summary>
        private void ShowFinishWordIfNeed(Piece senderPiece)
        {
            if (IsTaskSolved() && senderPiece == _lastActivePiece)
            {
                UpdateAnswerImage();
                // After the progress bar animation (0.5 s given), the curtain opens, the hands
                // rise and the word plays after 3500 ms. When the word has played, the achievement
                // or the navigation buttons are shown and the repeating next-button hint starts.
                AnimateUpdateProgressBar(() =>
                {
                    Curtan.OpenAnimation(null);
                    Hands.UpHandsAnimation();
                    Application.AppMediaPlayer.DeferredSoundPlay("words/" + CurrentWord, 3500, false,
                        () =>
                        {
                            if (NeedShowAchivement)
                            {
                                ShowAchievement();
                            }
                            else
                            {
                                ShowNextPrevButtons();
                            }

                            StartNextButtonHintHand();
                        });
                }, TimeSpan.FromSeconds(0.5));
            }
        }

        private bool IsTaskSolved()
        {
            // An empty Pieces list also counts as solved.
            return Pieces.Count(p => !p.IsSnapped) == 0;
        }

        /// <summary>
        /// Lifts the grabbed piece above every free piece. It then renumbers all free pieces to 20,
        /// 25, 30, ... in BaseDepth order, the spacing PreparePuzzles assigns; snapped pieces keep
        /// their depths.
        /// </summary>
        private void UpPiece(Piece piece)
        {
            List<Piece> notSnappedPieces = Pieces.Where(p => !p.IsSnapped).ToList();
            int maxCurrentDepth = 0;
            for (int i = 0; i < notSnappedPieces.Count; i++)
            {
                if (notSnappedPieces[i].BaseDepth > maxCurrentDepth)
                {
                    maxCurrentDepth = notSnappedPieces[i].BaseDepth;
                }
            }

            piece.SetDepth(maxCurrentDepth + 5);

            List<Piece> notActivePieces = notSnappedPieces.OrderBy(p => p.BaseDepth).ToList();
            for (int i = 0; i < notActivePieces.Count; i++)
            {
                notActivePieces[i].SetDepth(20 + 5 * i);
            }
        }

        public Vector2 GetScaledCentredPosition(Pointer pointer)
        {
            // Converts a screen position to layout units with the screen centre as origin; on a
            // 1024x768 screen with scale 0.5, pointer (612, 384) gives (200, 0).
            return (pointer.Position - Stretch.ScreenSize * 0.5f) / _scaleCoeff;
        }

        public override void OnNavigatedTo(object arg)
        {
            base.OnNavigatedTo(arg);

            // Paired with Piece.UnloadAtlas in OnNavigatedFromCompleted.
            Piece.LoadAtlas();

            // Closing the curtain before PreparePuzzles makes it take the branch that reloads the
            // answer image.
            Curtan.Close();
            Hands.DownAndStopAnimation();

            // Reopens the word saved in options, so a visit continues from the saved word.
            _indexCurrentWord = _options.MakeWords_WordToOpenIndex;
            GameLayout.Scale();
            PreparePuzzles();
            ShowNextPrevButtons();
            Application.AppMediaPlayer.BackgroundMusicTurnVolumeOff();
        }

        public override void OnNavigatedToCompleted()
        {
            base.OnNavigatedToCompleted();

            // The intro sound is deferred by 1000 ms, while the pieces start animating right away.
            Application.AppMediaPlayer.DeferredSoundPlay("MakeWords/puzzle_intro", 1000);

            PuzzlesAppear();
        }

        public override void OnNavigatedFrom()
        {
            Application.AppMediaPlayer.StopAllSounds();
            Application.AppMediaPlayer.StopAllSoundEffects();
            Application.AppMediaPlayer.Finalize();

            // Releases the answer texture; the piece atlas stays loaded until
            // OnNavigatedFromCompleted.
            ResourcesWrapper.UnloadAsset(_texture);

            base.OnNavigatedFrom();
        }

        public override void OnNavigatedFromCompleted()
        {
            Piece.UnloadAtlas();

            base.OnNavigatedFromCompleted();
        }

        private void UpdateAnswerImage()
        {
            // Nothing is loaded while no word is set, and the previous texture stays in place.
            if (string.IsNullOrEmpty(CurrentWord))
            {
                return;
            }

            // The old answer texture is released before the new one replaces it, so only one is
            // held at a time.
            ResourcesWrapper.UnloadAsset(_texture);
            _texture = ResourcesWrapper.Load("Images/MakeWords/Answers/" + CurrentWord, TextureFormat.RGBA32, FilterMode.Bilinear) as Texture2D;

            float coefficient = GraphicCoefficient.GetCoefficient();
            Answer.mainTexture = _texture;
            // UI size is the texture size divided by the graphic coefficient; a 512 x 256 texture
            // with coefficient 2 becomes 256 x 128.
            Answer.width = (int)(_texture.width / coefficient);
            Answer.height = (int)(_texture.height / coefficient);
        }

        private void PreparePuzzles()
        {
            // Runs before CurrentWord is reassigned below, so it loads the image for the word
            // CurrentWord holds at this point.
            if (Curtan.IsClosed())
            {
                UpdateAnswerImage();
            }

            // Stops any pending or visible next-button hint before the new pieces are built.
            StopNextButtonHintHand();

            // Old pieces and places are destroyed and the list is cleared, so Pieces holds only
            // the new word's pieces.
            PiecesLayout.RemoveAllChild();
            PlacesLayout.RemoveAllChild();
            Pieces.Clear();

            CurrentWord = _allWords[_indexCurrentWord];
            // Any length other than 3 takes the four-piece lists; the loop runs over the
            // piece-type list and takes one letter per piece.
            List<int> piecesTypes = CurrentWord.Length == 3 ? ThreePiecesTypes : FourPiecesTypes;
            List<float> placesXPositions = CurrentWord.Length == 3 ? ThreePlacesXPosition : FourPlacesXPosition;

            List<Color> localClonePieceColors = new List<Color>(_piecesColors);
            localClonePieceColors.Shuffle();

            List<Vector3> localCloneStartPositions = new List<Vector3>(_startPositions);
            localCloneStartPositions.Shuffle();

            for (int i = 0; i < piecesTypes.Count; i++)
            {
                int type = piecesTypes[i];
                var piece = Instantiate(PiecePrefab) as GameObject;
                piece.transform.parent = PiecesLayout.transform;
                piece.transform.localScale = Vector2.one;
                piece.transform.localPosition = Vector2.zero;

                var pieceComponent = piece.GetComponent<Piece>();
                Pieces.Add(pieceComponent);

                // Piece i gets letter i, its own shuffled color and start position, and initial
                // depth 20 + 5 * i (20, 25, 30, 35 for four pieces). Its place goes at the paired
                // X on the shared PlacesYPosition.
                pieceComponent.Init(type, localClonePieceColors[i], CurrentWord[i], 20 + 5 * i, localCloneStartPositions[i]);
                pieceComponent.AddPlace(PlacesLayout, new Vector2(placesXPositions[i], PlacesYPosition));
            }

            Application.AppMediaPlayer.StopAllSounds();
        }

        public override void NextTask()
        {
            // Advances with wraparound, saves the index, rebuilds the puzzle and animates it in;
            // PrevTask does the same going backwards.
            _indexCurrentWord++;
            if (_indexCurrentWord >= _allWords.Count)
            {
                _indexCurrentWord = 0;
            }

            _options.MakeWords_WordToOpenIndex = _indexCurrentWord;

            PreparePuzzles();
            AnimateInterior();
        }

        public override void PrevTask()
        {
            _indexCurrentWord--;
            if (_indexCurrentWord < 0)
            {
                // Going back from the first word wraps to the last; with 5 words, index 0 becomes
                // 4.
                _indexCurrentWord = _allWords.Count - 1;
            }

            _options.MakeWords_WordToOpenIndex = _indexCurrentWord;

            PreparePuzzles();
            AnimateInterior();
        }

        private void AnimateInterior()
        {
            // If the curtain is closed, the pieces animate in straight away; otherwise they wait
            // for its close animation to complete.
            if (Curtan.IsClosed())
            {
                PuzzlesAppear();
            }
            else
            {
                Curtan.CloseAnimation(PuzzlesAppear);
            }

            Hands.DownHandsAnimation();
        }

        private void PuzzlesAppear()
        {
            for (int i = 0; i < Pieces.Count; i++)
            {
                // Staggers the entry: piece i starts after i * 0.5 s, so four pieces start at 0,
                // 0.5, 1 and 1.5 s.
                Pieces[i].AnimateToPlace(TimeSpan.FromSeconds(i * 0.5f));
            }
        }

        private void ShowNextPrevButtons()
        {
            NGUITools.SetActive(HomeButton.gameObject, true);
            NGUITools.SetActive(PrevButton, true);
            NGUITools.SetActive(NextButton, true);
        }

        private void HideNextPrevButtons()
        {
            // Hidden while a piece is dragged; shown again on release or when the finish sequence
            // ends.
            NGUITools.SetActive(HomeButton.gameObject, false);
            NGUITools.SetActive(PrevButton, false);
            NGUITools.SetActive(NextButton, false);
        }

        private void ShowNextButtonHintHand()
        {
            // The target is read again on every showing from the Next button's current world
            // position.
            NextButtonHandHint.TargetPosition = NextButton.transform.position;
            NextButtonHandHint.Play();
        }

        private void InitRepeatNextButtonHintHand()
        {
            // The callback shows the hand each time the repeat hint fires and returns how long
            // that showing lasts.
            _nextButtonHintHand = new RepeatHint(gameObject, TimeSpan.FromSeconds(7), TimeSpan.FromSeconds(8), 3, () =>
            {
                ShowNextButtonHintHand();
                return TimeSpan.FromSeconds(3); // time to disappear hand
            });
        }

        private void StartNextButtonHintHand()
        {
            _nextButtonHintHand.Start();
        }

        private void StopNextButtonHintHand()
        {
            // Stops both the repeat schedule and any hand already on screen.
            _nextButtonHintHand.Stop();
            NextButtonHandHint.Stop();
        }

        protected override void SavePassedLevelCount()
        {
            // Persists the reward progress counter; InitPassedLevelsCount reads the same option
            // back.
            Application.AppOptions.MakeWords_PassedLevelsToReward = PassedLevelsCount;
        }

        protected override void InitPassedLevelsCount()
        {
            PassedLevelsCount = Application.AppOptions.MakeWords_PassedLevelsToReward;
        }

    }
}
