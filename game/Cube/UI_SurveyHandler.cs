/*
 * Collects three survey answers from toggle callbacks, each starting as Unanswered. Submit sends
 * them as one analytics event and marks the survey done only when all three are set. Otherwise it
 * plays a buzz animation on the groups still unanswered. Skip marks the survey done without
 * sending anything. Either way level select then opens, and the stored "Survey" preference of 1
 * stops UI_LevelSelectOpenButton from routing here again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

namespace Cube
{
    public class UI_SurveyHandler : MonoBehaviour
    {
        //ui elements
        public ToggleGroup ageToggleGroup;
        public ToggleGroup genderToggleGroup;
        public ToggleGroup isMaoriToggleGroup;
        public UI_StartMenuOpenButton startMenuOpener;


        //variables
        [SerializeField]
        private List<Animator> _ageAnimatiors = new List<Animator>();
        [SerializeField]
        private List<Animator> _genderAnimatiors = new List<Animator>();
        [SerializeField]
        private List<Animator> _isMaoriAnimatiors = new List<Animator>();
        /// <summary>
        /// Every animator in the three lists needs a state with this name for Animator.Play to
        /// find.
        /// </summary>
        string _buzzAnimationName = "Buzz";


        //answers
        public SurveyAge surveyAge = SurveyAge.Unanswered;
        public SurveyGender surveyGender = SurveyGender.Unanswered;
        public SurveyIsMaori surveyIsMaori = SurveyIsMaori.Unanswered;


        /// <summary>
        /// Each handler acts only when its toggle turns on. Turning a toggle off never resets the
        /// answer, so the last toggle switched on decides the value.
        /// </summary>
        public void OnAgeToggleChangeButtonOne(bool isOn)
        {
            if (isOn)
                surveyAge = SurveyAge.ZeroToThirteen;
        }
        public void OnAgeToggleChangeButtonTwo(bool isOn)
        {
            if (isOn)
                surveyAge = SurveyAge.FourteenToNineteen;
        }
        public void OnAgeToggleChangeButtonThree(bool isOn)
        {
            if (isOn)
                surveyAge = SurveyAge.TwentyPlus;
        }

        public void OnGenderToggleChangeButtonOne(bool isOn)
        {
            if (isOn)
                surveyGender = SurveyGender.Male;
        }
        public void OnGenderToggleChangeButtonTwo(bool isOn)
        {
            if (isOn)
                surveyGender = SurveyGender.Female;
        }
        public void OnGenderToggleChangeButtonThree(bool isOn)
        {
            if (isOn)
                surveyGender = SurveyGender.Other;
        }
        public void OnGenderToggleChangeButtonFour(bool isOn)
        {
            if (isOn)
                surveyGender = SurveyGender.DeclineToAnswer;
        }

        public void OnIsMaoriToggleChangeButtonOne(bool isOn)
        {
            if (isOn)
                surveyIsMaori = SurveyIsMaori.Yes;
        }
        public void OnIsMaoriToggleChangeButtonTwo(bool isOn)
        {
            if (isOn)
                surveyIsMaori = SurveyIsMaori.No;
        }
        public void OnIsMaoriToggleChangeButtonThree(bool isOn)
        {
            if (isOn)
                surveyIsMaori = SurveyIsMaori.DeclineToAnswer;
        }







        public void Submit()
        {
            // Nothing is sent or saved until every group has an answer.
            if(AreAllAnswersFilled())
            {
                SendAnalytics();
                // Marking the survey complete makes the level select open button skip the survey
                // from now on.
                RegisterSurveyCompleted();

                //start coroutine to load level select screen
                StartCoroutine(UI_MainMenuController.OpenLevelSelect());
            }
            else
            {
                // The survey stays open, so the player can answer the buzzing groups and submit
                // again.
                BuzzUnfilledAnswers();
            }
        }

        public void Skip()
        {
            // Skipping counts as completed, so the survey is not offered again.
            RegisterSurveyCompleted();

            //start coroutine to load level select screen
            StartCoroutine(UI_MainMenuController.OpenLevelSelect());
        }


        private void BuzzUnfilledAnswers()
        {
            // The checks are independent, so all unanswered groups buzz together: with age and
            // gender both unset, both lists buzz.
            if(surveyAge == SurveyAge.Unanswered)
            {
                BuzzAnimators(_ageAnimatiors);
            }
            if (surveyGender == SurveyGender.Unanswered)
            {
                BuzzAnimators(_genderAnimatiors);
            }
            if (surveyIsMaori == SurveyIsMaori.Unanswered)
            {
                BuzzAnimators(_isMaoriAnimatiors);
            }
        }
        private void BuzzAnimators(List<Animator> animators)
        {
            foreach (var animator in animators)
            {
                animator.Play(_buzzAnimationName);
            }
        }
        private void SendAnalytics()
        {
            string eventName = "Survey";

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            // Enum values are sent as integers, so reordering the Survey enums changes what the
            // numbers in events mean.
            parameters.Add("Age", (int)surveyAge);
            parameters.Add("Gender", (int)surveyGender);
            // The isMaori answer is reported under the key "Ethnicity".
            parameters.Add("Ethnicity", (int)surveyIsMaori);

            Analytics.CustomEvent(eventName, parameters);
        }
        private void RegisterSurveyCompleted()
        {
            // This is the same key and value that UI_LevelSelectOpenButton checks, and Save writes
            // the prefs out now instead of waiting for the application to quit.
            PlayerPrefs.SetInt("Survey", 1);
            PlayerPrefs.Save();
        }
        bool AreAllAnswersFilled()
        {
            // True only when none of the three answers is Unanswered.
            return !(surveyAge == SurveyAge.Unanswered || surveyGender == SurveyGender.Unanswered || surveyIsMaori == SurveyIsMaori.Unanswered);
        }
    }
}
