namespace Assets.Scripts
{
    public enum Language
    {
        EnglishFinal,
        EnglishMaster,
        Brazilian_Portuguese,
        Czech,
        Danish,
        Dutch,
        Finnish,
        French,
        German,
        Italian,
        Japanese,
        Korean,
        Norwegian,
        Polish,
        Russian,
        Spanish,
        Swedish
    }
}
