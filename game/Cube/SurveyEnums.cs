namespace Cube
{
    // The survey's answers; analytics receives them as their int values.
    public enum SurveyAge
    {
        Unanswered,
        ZeroToThirteen,
        FourteenToNineteen,
        TwentyPlus
    }

    public enum SurveyGender
    {
        Unanswered,
        Male,
        Female,
        Other,
        DeclineToAnswer
    }

    public enum SurveyIsMaori
    {
        Unanswered,
        Yes,
        No,
        DeclineToAnswer
    }
}
