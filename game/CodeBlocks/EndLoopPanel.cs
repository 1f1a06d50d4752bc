using UnityEngine;
using UnityEngine.UI;

namespace CodeBlocks
{
    /// <summary>
    /// Marks the end of a loop and links back to its start and to the divider that follows it.
    /// </summary>
    public class EndLoopPanel : MonoBehaviour
    {
        public Image image;
        internal Divider loopEndDivider;
        public LoopCodeBlockSection loopStart;

        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
