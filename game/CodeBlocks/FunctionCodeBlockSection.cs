using Cube;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace CodeBlocks
{
    public class FunctionCodeBlockSection : MonoBehaviour
    {
        public int functionNumber;
        public CodeBlockLibraryPanel libraryPanel;
        public Image crossImage;
        public bool isDraggable = true; //Can be dragged if from open console
        [SerializeField] internal InputField inputField;

        public CodeBlockHolder slotHolder;

        /// <summary>
        /// Copies the new name to every section of this function, so all its views show the same
        /// name.
        /// </summary>
        public void FunctionNameChanged()
        {
            string nameString = inputField.text;
            FunctionCodeBlockSection[] functionsArray = FindObjectsOfType<FunctionCodeBlockSection>();
            foreach (FunctionCodeBlockSection section in functionsArray.Where(s => s.functionNumber == functionNumber))
            {
                section.inputField.text = nameString;
            }
        }

        /// <summary>
        /// Returns this function's blocks to the library, then destroys its program and every
        /// section of this function, its calls placed in a program taken out first so their uses
        /// come back.
        /// </summary>
        public void DeleteFunction()
        {
            slotHolder.ReturnBlocksToLibrary();
            Destroy(slotHolder.gameObject);
            FunctionCodeBlockSection[] functionsArray = FindObjectsOfType<FunctionCodeBlockSection>();
            foreach (FunctionCodeBlockSection section in functionsArray.Where(s => s.functionNumber == functionNumber).ToList())
            {
                CodeBlockPanel call = section.GetComponent<CodeBlockPanel>();
                if (call && !call.InLibrary) { call.OnBeginDrag(null); call.OnEndDrag(null); }
                Destroy(section.gameObject);
            }
        }


    }
}
