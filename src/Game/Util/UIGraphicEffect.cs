using UnityEngine;
using UnityEngine.UI;

namespace Game.Util
{
    /// <summary>
    /// Flashes the graphic on the same object red for a moment, e.g. when a fight unit is hit.
    /// </summary>
    public class UIGraphicEffect : MonoBehaviour
    {
        public float FlashTime = 0.1f;

        public void ShowEffect()
        {
            GetComponent<Image>().color = Color.red;
            CancelInvoke("_endEffect");
            Invoke("_endEffect", FlashTime);
        }

        private void _endEffect()
        {
            GetComponent<Image>().color = Color.white;
        }
    }
}
