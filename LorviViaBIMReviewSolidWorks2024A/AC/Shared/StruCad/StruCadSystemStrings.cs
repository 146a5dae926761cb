namespace AC.Shared.StruCad
{
    /// <summary>Fixed texts shown by StruCad applications.</summary>
    public static class StruCadSystemStrings
    {
        /// <summary>The caption of StruWalker review files (.bswx), as shown in file dialogs' type lists.</summary>
        public const string StruWalkerFileCaption = "StruWalker File";
    }
}
