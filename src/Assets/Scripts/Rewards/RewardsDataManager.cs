/*
 * Lazily created singleton that tracks the selected reward platform and its decorations. Platform
 * definitions come from the "RewardsData" JSON resource, and decorations already attached come
 * from JSON stored in app options. The two are merged into CurrentPlatform. Setting
 * PlatformToAssembleId persists the id and rebuilds CurrentPlatform. AttachDecoration,
 * ReattachDecoration and ClearAttachedDecorations change the model and then write every stored
 * platform back through SaveCurrentPlatform. Activity pages are mapped to ids "1" to "8", which
 * link decorations to the activity that earned them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Pages;
using Assets.Scripts.Pages.Rewards;
using Boomlagoon.JSON;
using UnityEngine;

namespace Assets.Scripts
{
    public class RewardsDataManager
    {
        private const string RewardsDataFilename = "RewardsData";

        private static RewardsDataManager _instance;

        /// <summary>
        /// Keys are page types and values are activity ids. A type missing from the map throws
        /// KeyNotFoundException in IsDecorationForActivityInstalled and TryWinDecoration.
        /// </summary>
        private readonly Dictionary<Type, string> _activityTypesToIndexesMap;

        private RewardsDataManager()
        {
            _activityTypesToIndexesMap = new Dictionary<Type, string>
                {
                    {typeof(LearnSoundsPage), "1"},
                    {typeof(BuildLetterBlocksPage), "2"},
                    {typeof(PopLetterBubblesPage), "3"},
                    {typeof(MakeWordsPage), "4"},
                    {typeof(BowlingPage), "5"},
                    {typeof(FerrisWheelPage), "6"},
                    {typeof(IdentifyVowelPage), "7"},
                    {typeof(WackMolePage), "8"}
                };
        }

        public static RewardsDataManager Instance
        {
            get
            {
                // Loading runs right after construction, so the first access also restores the
                // saved platform, if there is one.
                if (_instance == null)
                {
                    _instance = new RewardsDataManager();
                    _instance.LoadCurrentReward();
                }
                return _instance;
            }
        }

        private void LoadCurrentReward()
        {
            // With no stored id, CurrentPlatform stays null until PlatformToAssembleId is set.
            if (!string.IsNullOrEmpty(Application.AppOptions.Rewards_CurrentPlatformId))
            {
                PlatformToAssembleId = Application.AppOptions.Rewards_CurrentPlatformId;
            }
        }

        public Type ActivityToHighlight
        {
            get
            {
                var defaultActivity = typeof(LearnSoundsPage);

                if (CurrentPlatform.AttachedDecorations == null)
                {
                    return defaultActivity;
                }

                List<string> activityIds = _activityTypesToIndexesMap.Select(item => item.Value).ToList();

                List<string> decoratedActivityIds =
                    CurrentPlatform.AttachedDecorations.Select(item => item.ActivityId).ToList();

                // Returns the first mapped activity with no attached decoration. For example, if
                // only activities "1" and "2" are decorated, the page mapped to "3" is returned.
                // Null means every activity is decorated.
                foreach (string activityId in activityIds)
                {
                    if (!decoratedActivityIds.Contains(activityId))
                    {
                        // Reverse lookup by value; the ids in the map are distinct, so exactly one
                        // entry matches.
                        KeyValuePair<Type, string> item = _activityTypesToIndexesMap.FirstOrDefault(s => s.Value == activityId);

                        return item.Key;
                    }
                }

                return null;
            }
        }

        public bool IsDecorationForActivityInstalled(Type activityType)
        {
            if (activityType == null)
            {
                return false;
            }

            string decoratedActivityId = _activityTypesToIndexesMap[activityType];
            return CurrentPlatform.IsDecorationAttached(decoratedActivityId);
        }

        public void TryWinDecoration(Type wonActivity)
        {
            // Only records the activity id for later use; nothing is attached or saved here.
            DemoActivityId = _activityTypesToIndexesMap[wonActivity];
        }

        public string DemoActivityId { get; set; }
        public string DemoCheckmarkId { get; set; }

        /// <summary>
        /// Write-only: setting it saves the id in app options and rebuilds CurrentPlatform from the
        /// resource JSON and the stored JSON.
        /// </summary>
        public string PlatformToAssembleId
        {
            set
            {
                Application.AppOptions.Rewards_CurrentPlatformId = value;

                CurrentPlatform = GetPlatformWithId(value);
            }
        }

        public RewardModel CurrentPlatform { get; private set; }

        public bool NeedChoosePlatform
        {
            get { return Application.AppOptions.Rewards_NeedChoosePlatform; }
            set { Application.AppOptions.Rewards_NeedChoosePlatform = value; }
        }

        public void AttachDecoration(string decorationId, Vector3 localPosition)
        {
            CurrentPlatform.AttachDecoration(decorationId, localPosition);
            SaveCurrentPlatform();
        }

        public void ReattachDecoration(DecorationModel model, Vector2 position, int depth)
        {
            CurrentPlatform.ReattachDecoration(model, position, depth);
            SaveCurrentPlatform();
        }

        public void ClearAttachedDecorations()
        {
            if (CurrentPlatform != null)
            {
                CurrentPlatform.ClearAttachedDecorations();
                SaveCurrentPlatform();
            }
        }

        public int GetNextDepth()
        {
            // The first decoration gets depth 4. Later ones go one above the highest; for example,
            // depths 4 and 7 give 8.
            if (CurrentPlatform.AttachedDecorations.Count == 0)
            {
                return 4;
            }

            return CurrentPlatform.AttachedDecorations.Max(d => d.Depth) + 1;
        }

        private RewardModel GetPlatformWithId(string requestedId)
        {
            var textAsset = Resources.Load<TextAsset>(RewardsDataFilename);
            var parsedJson = JSONArray.Parse(textAsset.text);

            // First throws if the requested id is absent from the resource, unlike the
            // FirstOrDefault lookup in stored data below.
            var platform = parsedJson.First(p => p.Obj["id"].Str == requestedId);
            // attachingArea is a list of [x, y] pairs, which become the platform's point list.
            var points = platform.Obj["attachingArea"].Array.Select(el => new Vector2((float)el.Array[0].Number, (float)el.Array[1].Number)).ToList();

            var rewardModel = new RewardModel(platform.Obj["id"].Str, platform.Obj["name"].Str, points);

            JSONArray decorations = platform.Obj["decorations"].Array;

            foreach (var decorationData in decorations)
            {
                var id = decorationData.Obj["id"].Str;
                var initialPosition = new Vector2((float)decorationData.Obj["initialPosition"].Array[0].Number, (float)decorationData.Obj["initialPosition"].Array[1].Number);
                // A null depth entry in the resource falls back to 0; stored decorations below are
                // read without this fallback.
                var depth = decorationData.Obj["depth"] == null ? 0 : decorationData.Obj["depth"].Number;
                rewardModel.AddProposedDecorationInfo(new DecorationModel(id, initialPosition, (int)depth, string.Empty));
            }

            // Rewards_Decorations holds a JSON array with one {id, decorations} entry per
            // platform, as written by SaveCurrentPlatform.
            var storedPlatforms = JSONArray.Parse(Application.AppOptions.Rewards_Decorations);
            platform = storedPlatforms.FirstOrDefault(p => p.Obj["id"].Str == requestedId);

            if (platform != null)
            {
                JSONArray storedDecorations = platform.Obj["decorations"].Array;

                foreach (var decorationData in storedDecorations)
                {
                    var id = decorationData.Obj["id"].Str;
                    var attachedPosition = new Vector2((float)decorationData.Obj["attachedPosition"].Array[0].Number, (float)decorationData.Obj["attachedPosition"].Array[1].Number);
                    var depth = decorationData.Obj["depth"].Number;
                    var activityId = decorationData.Obj["activityId"].Str;
                    rewardModel.AddAttachedDecorationInfo(new DecorationModel(id, attachedPosition, (int)depth, activityId));
                }
            }

            // Attached decorations are removed from the proposed list by id, so no id appears in
            // both lists.
            foreach (DecorationModel decoration in rewardModel.AttachedDecorations)
            {
                rewardModel.ProposedDecorations.RemoveAll(item => item.Id == decoration.Id);
            }

            // Sets CurrentPlatform here as well as returning it; the PlatformToAssembleId setter
            // then assigns the same model again.
            CurrentPlatform = rewardModel;
            return rewardModel;
        }

        private void SaveCurrentPlatform()
        {
            var storedPlatforms = JSONArray.Parse(Application.AppOptions.Rewards_Decorations);

            var platformModel = storedPlatforms.FirstOrDefault(p => p.Obj["id"].Str == CurrentPlatform.Id);

            // The first save for a platform adds an empty entry, then looks it up again to get the
            // stored element.
            if (platformModel == null)
            {
                storedPlatforms.Add(new JSONObject
                                        {
                                            {"id", CurrentPlatform.Id},
                                            {"decorations", new JSONArray()}
                                        });

                platformModel = storedPlatforms.FirstOrDefault(p => p.Obj["id"].Str == CurrentPlatform.Id);
            }

            // The stored decoration list is rebuilt from AttachedDecorations and replaces the old
            // one, so removals and position changes are kept too.
            JSONArray storedDecorations = new JSONArray();

            foreach (var decorationData in CurrentPlatform.AttachedDecorations)
            {
                var el = new JSONObject
                {
                    {"id", decorationData.Id},
                    {"attachedPosition", new JSONArray {decorationData.Position.x, decorationData.Position.y}},
                    {"depth", decorationData.Depth},
                    {"activityId", decorationData.ActivityId}
                };
                storedDecorations.Add(el);
            }
            platformModel.Obj["decorations"].Array = storedDecorations;

            // All stored platforms are serialized back, not only the current one.
            Application.AppOptions.Rewards_Decorations = storedPlatforms.ToString();
        }
    }
}
