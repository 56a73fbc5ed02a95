namespace ELBELIA
{
    public static class DefaultSettings
    {
        // seconds between two free gifts
        public const float giftFreeTime = 3600f;

        public const string KEY_NONGAME_LOOTBOX_FREE_TIME = "NonGameLootBoxFreeTime";
    }
}
