namespace ScriptExecutor
{
    /// <summary>
    /// Answers a virtual-key code's state; bit 0x80 is set while the key is down.
    /// </summary>
    public delegate byte KeyStateQuery(byte nVirtKey);
}
