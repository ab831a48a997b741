namespace NorneRix.LIB
{
    /// <summary>
    /// 저장 프로시저 목록: DBMssql.mProcDS runs each member by its name.
    /// </summary>
    public enum eSP
    {
        SP_WORKCOUNT,
        SP_WORKPLAN
    }
}
