namespace backup.util
{
    /// <summary>
    /// 路径类型
    /// </summary>
    public enum FileType
    {
        FILE,
        DIRECTORY,
        NOT_EXIST
    }
}
