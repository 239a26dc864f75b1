namespace JP_LPR_Server.Base
{
    /// <summary>
    /// Dataset names kept for the app's run; null until a train window of that type sets one.
    /// </summary>
    public static class SessionStorage
    {
        public static string ProvinceDataSetName { get; set; }
        public static string HiraganaDataSetName { get; set; }
        public static string NumberDataSetName { get; set; }

        public static string GetDatasetFolderName(TrainModelTypeEnum type)
        {
            switch (type)
            {
                case TrainModelTypeEnum.PROVINCE:
                    return ProvinceDataSetName;

                case TrainModelTypeEnum.HIRAGANA:
                    return HiraganaDataSetName;

                default:
                    return NumberDataSetName;
            }
        }
    }
}
