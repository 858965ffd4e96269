namespace TELTENO
{
    /// <summary>
    /// How long the device may take to answer: XCoreData.setComnuteCMDStatusFlag turns each into
    /// the command whose answer it waits for.
    /// </summary>
    public enum StatusDelay
    {
        SDelay_Short,
        SDelay_Mid,
        SDelay_Long
    }

    /// <summary>
    /// The unit the delay is shown in; each value is the last digit of its radio button's name
    /// (msRadio_0 mS, msRadio_1 mt, msRadio_2 ft).
    /// </summary>
    public enum DELAY_UNIT
    {
        DUnit_Ms = 0,
        DUnit_Meter = 1,
        DUnit_Foot = 2
    }

    /// <summary>
    /// MainWindow.comboxChangeUpdate's parameter.
    /// </summary>
    public enum UpdateFlag
    {
    }
}
