using Assets.FenvilorLib.Unity3D.Pages;
using Assets.Scripts.Pages;

namespace Phonics.Example
{
    /// <summary> The eight activity pages of the scene. </summary>
    public partial class Scene
    {
        private PageBase LearnSounds()
        {
            return Activity<LearnSoundsPage>("LearnSoundsPage", 5);
        }

        private PageBase BuildLetterBlocks()
        {
            return Activity<BuildLetterBlocksPage>("BuildLetterBlocksPage", 5);
        }

        private PageBase PopLetterBubbles()
        {
            return Activity<PopLetterBubblesPage>("PopLetterBubblesPage", 3);
        }

        private PageBase MakeWords()
        {
            return Activity<MakeWordsPage>("MakeWordsPage", 5);
        }

        private PageBase Bowling()
        {
            return Activity<BowlingPage>("BowlingPage", 5);
        }

        private PageBase FerrisWheel()
        {
            return Activity<FerrisWheelPage>("FerrisWheelPage", 6);
        }

        private PageBase IdentifyVowel()
        {
            return Activity<IdentifyVowelPage>("IdentifyVowelPage", 12);
        }

        private PageBase WackMole()
        {
            return Activity<WackMolePage>("WackMolePage", 3);
        }
    }
}
