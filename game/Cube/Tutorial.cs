/*
 * Runs one tutorial whose pages are the children of PagesParent, shown one at a time. Activate
 * shows page 0 and the canvas and starts the UIController reveal. OpenNextPanel moves forward,
 * either from the next button or from a TutorialConditionChecker on the page, and closes after the
 * last page. Close hides the tutorial and calls Reset, which returns to page 0, unpauses and may
 * show hints. For each page, SetExecuteButtonState sets the header, the next button and
 * TutorialControl's execute button.
 */
using CodeBlocks;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Cube
{
    public class Tutorial : MonoBehaviour
    {

        public bool IsActive { get; private set; }

        [SerializeField]
        private Image darkenScreenImage;
        public HUBNumber Hub;
        public LevelNumber Level;
        public Trigger Trigger;
        [SerializeField]
        private List<bool> darkenPageList = new List<bool>();

        [SerializeField]
        public GameObject headerObj;
        [SerializeField] public Transform PagesParent;

        private Canvas canvas;
        private int pageNum;

        [SerializeField]
        private Button TutorialNextButton;
        [SerializeField]
        private TextMeshProUGUI TutorialButtonText;
        [SerializeField]
        public TextMeshProUGUI TutorialNextButtonText;

        [SerializeField]
        private bool DisableHeaderOnFirstPage;

        private GameObject initialState;
        UIController uiController;

        

        private void Awake() {
            uiController = GetComponent<UIController>();
            canvas = GetComponent<Canvas>();
            canvas.enabled = false;
            // Inactive children are included so checkers on hidden pages already have this
            // back-reference when their page is enabled.
            TutorialConditionChecker[] tutorialCheckers = GetComponentsInChildren<TutorialConditionChecker>(true);
            foreach (TutorialConditionChecker tutCheck in tutorialCheckers) {
                tutCheck.tutorial = this;
            }

        }

        public void Activate() {
            IsActive = true;
            // The execute button stays off while the reveal runs; Activated turns it on once the
            // show finishes, passing firstPage so the header is not reshown.
            SetExecuteButtonState(PagesParent.GetChild(0).gameObject, false);
            darkenScreenImage.enabled = darkenPageList[0];
            PagesParent.GetChild(0).gameObject.SetActive(true);

            canvas.enabled = true;
            if (DisableHeaderOnFirstPage) {
                headerObj.SetActive(false);
            }
            // Activated is passed to the UIController as the callback for when showing ends.
            uiController.Show(Activated);
        }

        void Activated() {
            SetExecuteButtonState(PagesParent.GetChild(0).gameObject, true);
        }

        public void OpenNextPanel() {
            // With 3 pages: from page 0 it goes to 1, from 1 to 2 (the last, so the labels swap),
            // and from 2 it closes.
            if (pageNum < PagesParent.childCount - 1 && pageNum >= 0) {
                // Terminal tutorials never reshow the header here; SetExecuteButtonState may still
                // hide it again below.
                if (Trigger != Trigger.Terminal) {headerObj.SetActive(true);}
                PagesParent.GetChild(pageNum).gameObject.SetActive(false);
                GameObject nextObj = PagesParent.GetChild(++pageNum).gameObject;
                nextObj.SetActive(true);
                darkenScreenImage.enabled = darkenPageList[pageNum];
                SetExecuteButtonState(nextObj, false);
                if (pageNum == (PagesParent.childCount - 1)) {
                    TutorialNextButtonText.gameObject.SetActive(false);
                    TutorialButtonText.gameObject.SetActive(true);
                }
            } else {
                Close();
            }
        }

        void SetExecuteButtonState(GameObject page,bool firstPage = false) {
            if(page == null) {
                TutorialControl.Instance.StartCoroutine(TutorialControl.Instance.SetExecuteButtonActive(false));
                return;
            }
            // Pages with a checker advance through its condition, not the next button, so the
            // header and the button's parent are hidden.
            if (page.GetComponent<TutorialConditionChecker>()) {
                headerObj.SetActive(false);
                TutorialNextButton.transform.parent.gameObject.SetActive(false);
                if(page.GetComponent<TutorialConditionChecker>().requiredExecute) {
                    TutorialControl.Instance.StartCoroutine(TutorialControl.Instance.SetExecuteButtonActive(true));
                } else {
                    TutorialControl.Instance.StartCoroutine(TutorialControl.Instance.SetExecuteButtonActive(false));
                }
            } else {
                // firstPage stops Activated from undoing DisableHeaderOnFirstPage.
                if(!firstPage)
                    headerObj.SetActive(true);
                TutorialNextButton.transform.parent.gameObject.SetActive(true);
                TutorialControl.Instance.StartCoroutine(TutorialControl.Instance.SetExecuteButtonActive(true));
            }
        }

        internal void Close() {
            TutorialControl.Instance.TutorialOpen = false;
            IsActive = false;
            // With a UIController, Reset runs after the hide; without one, it runs at once and the
            // object is deactivated.
            if (uiController) {
                uiController.Hide(Reset);
            } else {
                Reset();
                gameObject.SetActive(false);
            }

            if(TutorialControl.Instance.executeButton)
                TutorialControl.Instance.executeButton.interactable = true;
            TutorialControl.Instance.SetTutorialButtonActive(Trigger, true);
            TutorialControl.Instance.HidePointers();
        }

        void Reset() {
            headerObj.SetActive(true);
            foreach (Transform pageObj in PagesParent)
            {
                pageObj.gameObject.SetActive(false);
            }
            pageNum = 0;
            // A one-page tutorial shows the final label right from the start.
            if (pageNum == (PagesParent.childCount - 1)) {
                TutorialNextButtonText.gameObject.SetActive(false);
                TutorialButtonText.gameObject.SetActive(true);
            } else {
                TutorialNextButtonText.gameObject.SetActive(true);
                TutorialButtonText.gameObject.SetActive(false);
            }

            // The flag is true only for level-start tutorials.
            GameController.UnPause(Trigger == Trigger.LevelStart);

            Terminal activeTerminal = Terminal.currentActiveTerminal;
            if (!activeTerminal) return;
            // Hints are skipped when no terminal is active or its sequence is executing.
            if (activeTerminal.codeInterfacePanel && Terminal.currentActiveTerminal.codeInterfacePanel.sequence.isExecuting) return;
            
            TutorialControl.Instance.ShowHints();
        }
    }

}
