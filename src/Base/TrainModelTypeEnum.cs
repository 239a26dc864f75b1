namespace JP_LPR_Server.Base
{
    public enum TrainModelTypeEnum
    {
        PROVINCE,
        HIRAGANA,
        NUMBER
    }
}
