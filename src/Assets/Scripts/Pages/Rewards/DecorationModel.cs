/*
 * Plain data for one decoration: a sprite Id fixed after construction, plus a settable position,
 * depth and ActivityId that DecorationItem reads to place and layer its sprite.
 */
using UnityEngine;

namespace Assets.Scripts.Pages.Rewards
{
    public class DecorationModel
    {
        #region Constructors

        public DecorationModel(string id, Vector2 position, int depth, string activityId)
        {
            Id = id;
            Position = position;
            Depth = depth;
            ActivityId = activityId;
        }
        #endregion

        #region Properties

        public string Id { get; private set; }
        public Vector2 Position { get; set; }
        public int Depth { get; set; }
        public string ActivityId { get; set; }
        #endregion
    }
}
