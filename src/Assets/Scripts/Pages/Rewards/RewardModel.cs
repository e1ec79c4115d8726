/*
 * Tracks one reward's decoration state. Decorations move from the proposed list to the attached
 * list through AttachDecoration, which stamps each one with a position, plus a depth and an
 * activity id taken from RewardsDataManager.Instance. Attached decorations can then be
 * repositioned, queried by activity id or cleared. The counter properties measure progress against
 * a fixed goal of eight attached decorations.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Pages.Rewards
{
    public class RewardModel
    {
        /// <summary>
        /// Goal used by the progress properties: with 8, WaitingForLastDecoration is true at 7
        /// attached and IsDecoratingFinished from 8 upward.
        /// </summary>
        private const int AttachedDecorationsToFinish = 8;

        public RewardModel(string id, string name, List<Vector2> attachedAreaContour)
        {
            Id = id;
            Name = name;
            AttachedAreaContour = attachedAreaContour;
            ProposedDecorations = new List<DecorationModel>();
            AttachedDecorations = new List<DecorationModel>();
        }
        public string Id { get; private set; }
        public string Name { get; private set; }
        public List<Vector2> AttachedAreaContour { get; private set; }
        public List<DecorationModel> ProposedDecorations { get; private set; }
        public List<DecorationModel> AttachedDecorations { get; private set; }

        public void AddProposedDecorationInfo(DecorationModel model)
        {
            ProposedDecorations.Add(model);
        }

        public void AddAttachedDecorationInfo(DecorationModel model)
        {
            AttachedDecorations.Add(model);
        }

        /// <summary>
        /// Moves the proposed decoration with this id into the attached list. If no proposed
        /// decoration has the id, it logs an error and neither list changes. Depth comes from the
        /// manager's GetNextDepth on each successful call.
        /// </summary>
        public void AttachDecoration(string decorationId, Vector3 localPosition)
        {
            var model = ProposedDecorations.Find(item => item.Id == decorationId);
            if(model == null)
            {
                Debug.LogError("Can't find decoration model with id: " + decorationId);
                return;
            }
            ProposedDecorations.Remove(model);
            model.Position = localPosition;
            model.Depth = RewardsDataManager.Instance.GetNextDepth();
            model.ActivityId = RewardsDataManager.Instance.DemoActivityId;
            AttachedDecorations.Add(model);
        }

        /// <summary>
        /// Looks the decoration up by Id in the attached list and updates that stored instance, so
        /// the argument only supplies the id.
        /// </summary>
        public void ReattachDecoration(DecorationModel model, Vector2 position, int depth)
        {
            var attachedModel = AttachedDecorations.Find(el => el.Id == model.Id);
            if (attachedModel == null)
            {
                Debug.LogError("RewardModel: Can't find decoration for reattach");
                return;
            }
            attachedModel.Position = position;
            attachedModel.Depth = depth;
        }

        /// <summary>
        /// Matches on ActivityId rather than on Id.
        /// </summary>
        public bool IsDecorationAttached(string id)
        {
            if (AttachedDecorations == null)
                return false;
            var decor = AttachedDecorations.FirstOrDefault(item => item.ActivityId == id);
            return decor != null;
        }

        public void ClearAttachedDecorations()
        {
            AttachedDecorations.Clear();
        }

        public bool IsDecoratingFinished { get { return AttachedDecorationsCount >= AttachedDecorationsToFinish; } }
        public int AttachedDecorationsCount { get { return AttachedDecorations.Count; } }
        public bool WaitingForFirstDecoration { get { return AttachedDecorationsCount == 0; } }
        public bool WaitingForLastDecoration { get { return AttachedDecorationsCount == AttachedDecorationsToFinish - 1; } }
    }
}
