namespace QuameVio.Lannodex
{
    /// <summary>
    /// Papa's quest state as the challenge popup reads it; the quest itself is not part of this
    /// screen.
    /// </summary>
    public class PapaQuestService
    {
        public static PapaQuestService instance = new PapaQuestService();
        public static bool papaQuestHasMissionUpdates;

        public bool hasCompletedQuest;
    }
}
