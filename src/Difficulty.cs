public enum Difficulty
{
    Initial,

    Easy,

    Medium,

    Hard
}
