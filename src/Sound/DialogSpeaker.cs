namespace Sound
{
    /// <summary>
    /// Who speaks a dialog line. Stored in node assets, so the order must stay.
    /// </summary>
    public enum DialogSpeaker
    {
        Marie,
        Speaky,
        PuzzleBox,
        MarieRetrospec
    }
}
