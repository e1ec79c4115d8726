/*
 * Platform choice button. It holds a serialized platform id and shows or hides a highlight object.
 * It switches between a dimmed, non-clickable state (alpha 0.6, collider off) and a normal,
 * clickable one (alpha 1, collider on).
 */
using UnityEngine;

namespace Assets.Scripts.Pages.Rewards.SelectPlatformMenu
{
    public class SelectPlatfromButton : MonoBehaviour
    {
        [SerializeField]
        private string _platformId;
        [SerializeField]
        private GameObject _highlightSprite;

        public string PlatformId { get { return _platformId; } }

        public void SetHighlighted()
        {
            _highlightSprite.gameObject.SetActive(true);
        }

        public void SetNormal()
        {
            _highlightSprite.gameObject.SetActive(false);
        }

        public void MakeDisable()
        {
            gameObject.GetComponent<UIWidget>().alpha = 0.6f;
            gameObject.GetComponent<BoxCollider>().enabled = false;
        }

        public void MakeEnable()
        {
            gameObject.GetComponent<UIWidget>().alpha = 1;
            gameObject.GetComponent<BoxCollider>().enabled = true;
        }
    }
}
