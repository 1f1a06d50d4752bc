/*
 * Drives the level-finished progress row, one ProgressIcon per level of the hub. ShowProgress
 * plays a state on each icon based on the current level's number, and Reset returns every icon to
 * the locked state so the row can be replayed.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Cube
{
    public class PanelProgress : MonoBehaviour
    {
        [SerializeField] private UI_LevelFinishedPanel panel;
        [SerializeField] internal List<ProgressIcon> progressIconList;
        [SerializeField] private float animationDelayTime = 0.1F;

        public void ShowProgress()
        {
            StartCoroutine(PlayIconAnimations(animationDelayTime));
        }

        /// <summary>
        /// Objects are re-enabled before any animator plays, since an Animator on an inactive
        /// object cannot play a state.
        /// </summary>
        public void Reset()
        {
            foreach (ProgressIcon progIcon in progressIconList)
            {
                progIcon.obj.SetActive(true);
            }

            foreach (ProgressIcon progIcon in progressIconList)
            {
                // Layer 0, normalized time 0 restarts the locked animation from its first frame.
                progIcon.animator.Play("Anim_HubProgress_LockedLevel", 0, 0);
            }
        }

        IEnumerator PlayIconAnimations(float delay)
        {
            int levelNum = Level.GetLevelNumForLevelID(GameController.Instance._currentLevel.LevelName);
            // Level numbers are 1-based and list indices 0-based. For level 3, levelIndex is 2:
            // icons 0 and 1 show completed, icon 2 unlocks, and the rest stay locked.
            int levelIndex = levelNum - 1;
            ProgressIcon icon = null;

            for (int x = 0; x < progressIconList.Count; x++)
            {
                icon = progressIconList[x];
                if (x < levelIndex)
                {
                    icon.animator.Play("Anim_HubProgress_CompletedLevel", 0, 0);
                }
                else if (x == levelIndex)
                {
                    icon.animator.Play("Anim_HubProgress_UnlockLevel", 0, 0);
                }
                else
                {
                    icon.animator.Play("Anim_HubProgress_LockedLevel", 0, 0);
                }
            }

            // All icons are set in the same frame before this single yield.
            yield return null;
        }

        [System.Serializable]
        public class ProgressIcon
        {
            [SerializeField] internal GameObject obj;
            [SerializeField] internal Animator animator;
            [SerializeField] internal TextMeshProUGUI text;
        }
    }
}
