/*
 * Builds rhyming tasks for the bowling game. Each task shows one word of a rhyming pair on the
 * card and offers three answer words that include the other word of the pair. GetTasks returns a
 * fresh catalogue of 18 pairs, each with three other words. GenerateTasks shuffles that catalogue,
 * keeps the first count entries and prepares each one. Preparation picks the card word at random,
 * shuffles the three other words and overwrites one slot with the correct answer. That slot is
 * drawn from 0, 1 and 2, skipping the slot used last, which a static field remembers across tasks
 * and across calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.FenvilorLib.Unity3D.StandardClassesExtended;

namespace Assets.Scripts.Pages.Bowling
{
    public class BowlingCardTask
    {
        /// <summary>
        /// Set by MakeTaskReadyToUse to one word of the pair.
        /// </summary>
        public string WordForCard;
        /// <summary>
        /// MakeTaskReadyToUse replaces this with an array of the three other words, one of them
        /// overwritten by the correct answer.
        /// </summary>
        public string[] WordsForAnswers = new string[3];

        /// <summary>
        /// The other word of the pair; Match compares against it.
        /// </summary>
        private string _correctAnswer;

        /// <summary>
        /// One generator shared by all tasks.
        /// </summary>
        private static readonly Random Random;

        /// <summary>
        /// Slots 0 to 2 where the correct answer can go. _generatedResult is the last slot handed
        /// out, and is null before the first.
        /// </summary>
        private static readonly List<int> FullSequence;
        private static int? _generatedResult;

        /// <summary>
        /// Each task keeps its own pair and its own three other words, filled by collection
        /// initializers in GetTasks.
        /// </summary>
        private readonly List<string> _correct = new List<string>();
        private readonly List<string> _incorrect = new List<string>();

        static BowlingCardTask()
        {
            Random = new Random();
            FullSequence = new List<int> { 0, 1, 2 };

            _generatedResult = null;
        }

        /// <summary>
        /// Builds new instances on every call, so the shuffling and overwriting in
        /// MakeTaskReadyToUse never carries over into a later catalogue.
        /// </summary>
        private static List<BowlingCardTask> GetTasks()
        {
            return new List<BowlingCardTask>
                {
                    new BowlingCardTask
                    {
                        // A collection initializer on a readonly list adds to the list the field
                        // initializer already created, rather than assigning a new list.
                        _correct =
                            {
                                "car",
                                "jar"
                            },
                        _incorrect =
                            {
                                "cat",
                                "pan",
                                "duck"
                            },
                        VoiceOverSuccess = "rhyme_car_jar"
                    },
                    new BowlingCardTask
                    {
                        _correct =
                            {
                                "cat",
                                "bat"
                            },
                        _incorrect =
                            {
                                "jar",
                                "duck",
                                "box"
                            },
                        VoiceOverSuccess = "rhyme_cat_bat"
                    },
                    new BowlingCardTask
                    {
                        _correct =
                            {
                                "duck",
                                "truck"
                            },
                        _incorrect =
                            {
                                "hen",
                                "mail",
                                "pants"
                            },
                        VoiceOverSuccess = "rhyme_duck_truck"
                    },
                    new BowlingCardTask
                    {
                        _correct =
                            {
                                "frog",
                                "log"
                            },
                        _incorrect =
                            {
                                "mitten",
                                "jar",
                                "fish"
                            },
                        VoiceOverSuccess = "rhyme_frog_log"
                    },
                    new BowlingCardTask
                    {
                        _correct =
                            {
                                "goat",
                                "coat"
                            },
                        _incorrect =
                            {
                                "nail",
                                "log",
                                "duck"
                            },
                        VoiceOverSuccess = "rhyme_goat_coat"
                    },
                    new BowlingCardTask
                    {
                        _correct =
                            {
                                "hat",
                                "rat"
                            },
                        _incorrect =
                            {
                                "ten",
                                "car",
                                "log"
                            },
                        VoiceOverSuccess = "rhyme_hat_rat"
                    },
                    new BowlingCardTask
                    {
                        _correct =
                            {
                                "mitten",
                                "kitten"
                            },
                        _incorrect =
                            {
                                "frog",
                                "truck",
                                "coat"
                            },
                        VoiceOverSuccess = "rhyme_mitten_kitten"
                    },
                    new BowlingCardTask
                    {
                        _correct =
                            {
                                "nail",
                                "mail"
                            },
                        _incorrect =
                            {
                                "pen",
                                "key",
                                "fan"
                            },
                        VoiceOverSuccess = "rhyme_nail_mail"
                    },
                    new BowlingCardTask
                    {
                        _correct =
                            {
                                "fox",
                                "box"
                            },
                        _incorrect =
                            {
                                "fan",
                                "tree",
                                "dish"
                            },
                        VoiceOverSuccess = "rhyme_fox_box"
                    },
                    new BowlingCardTask
                    {
                        _correct =
                            {
                                "pen",
                                "ten"
                            },
                        _incorrect =
                            {
                                "dog",
                                "mouse",
                                "goat"
                            },
                        VoiceOverSuccess = "rhyme_pen_ten"
                    },
                    new BowlingCardTask
                    {
                        _correct =
                            {
                                "hen",
                                "ten"
                            },
                        _incorrect =
                            {
                                "pan",
                                "pants",
                                "kitten"
                            },
                        VoiceOverSuccess = "rhyme_hen_ten"
                    },
                    new BowlingCardTask
                    {
                        _correct =
                            {
                                "dog",
                                "frog"
                            },
                        _incorrect =
                            {
                                "rat",
                                "goat",
                                "bat"
                            },
                        VoiceOverSuccess = "rhyme_dog_frog"
                    },
                    new BowlingCardTask
                    {
                        _correct =
                            {
                                "snail",
                                "nail"
                            },
                        _incorrect =
                            {
                                "jar",
                                "cat",
                                "hen"
                            },
                        VoiceOverSuccess = "rhyme_snail_nail"
                    },
                    new BowlingCardTask
                    {
                        _correct =
                            {
                                "ants",
                                "pants"
                            },
                        _incorrect =
                            {
                                "fox",
                                "house",
                                "truck"
                            },
                        VoiceOverSuccess = "rhyme_ants_pants"
                    },
                    new BowlingCardTask
                    {
                        _correct =
                            {
                                "fish",
                                "dish"
                            },
                        _incorrect =
                            {
                                "car",
                                "hat",
                                "pen"
                            },
                        VoiceOverSuccess = "rhyme_fish_dish"
                    },
                    new BowlingCardTask
                    {
                        _correct =
                            {
                                "house",
                                "mouse"
                            },
                        _incorrect =
                            {
                                "tree",
                                "dog",
                                "mail"
                            },
                        VoiceOverSuccess = "rhyme_house_mouse"
                    },
                    new BowlingCardTask
                    {
                        _correct =
                            {
                                "key",
                                "tree"
                            },
                        _incorrect =
                            {
                                "goat",
                                "log",
                                "box"
                            },
                        VoiceOverSuccess = "rhyme_key_tree"
                    },
                    new BowlingCardTask
                    {
                        _correct =
                            {
                                "fan",
                                "pan"
                            },
                        _incorrect =
                            {
                                "ten",
                                "ants",
                                "mouse"
                            },
                        VoiceOverSuccess = "rhyme_fan_pan"
                    }
                };
        }

        public string VoiceOverSuccess
        {
            // Set only inside GetTasks' object initializers.
            get; private set;
        }

        public static List<BowlingCardTask> GenerateTasks(int count)
        {
            List<BowlingCardTask> tasks = GetTasks();
            // Shuffling before Take makes the kept tasks a random subset in random order.
            tasks.Shuffle();

            // With count above 18, Take returns only 18 tasks and the loop below throws once i
            // reaches 18. A count of zero or less gives an empty list.
            var result = tasks.Take(count).ToList();
            for (int i = 0; i < count; i++)
            {
                result[i].MakeTaskReadyToUse();
            }
            
            return result;
        }

        private void MakeTaskReadyToUse()
        {
            // Next(2) yields 0 or 1. For car/jar, a 1 shows jar on the card and makes car the
            // answer.
            int random = Random.Next(2);

            WordForCard = this._correct[random];
            this._correctAnswer = this._correct[1 - random];

            // This is the task's own list, not a copy, so the shuffle and overwrite change
            // _incorrect itself.
            var incorrect = this._incorrect;

            incorrect.Shuffle();

            var generatedResult = GetRandomFromSequence();

            // One of the other words is dropped here. For example, shuffled [pan, duck, cat] with
            // slot 2 becomes [pan, duck, car].
            incorrect[generatedResult] = this._correctAnswer;

            this.WordsForAnswers = incorrect.ToArray();
        }

        /// <summary>
        /// Plain string equality, so case and spelling must match exactly.
        /// </summary>
        public bool Match(string answer)
        {
            return answer == this._correctAnswer;
        }

        private static int GetRandomFromSequence()
        {
            // Comparing each int with the nullable keeps all three slots while _generatedResult is
            // null; otherwise two remain. So two consecutive tasks never put the correct answer in
            // the same slot: after slot 1, the next draw is from [0, 2].
            List<int> availableItems = FullSequence.Where(item => item != _generatedResult).ToList();
            _generatedResult = availableItems[Random.Next(availableItems.Count)];
            return _generatedResult.Value;
        }
    }
}
