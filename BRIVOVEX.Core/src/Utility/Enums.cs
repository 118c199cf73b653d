namespace BRIVOVEX.Core.Utility
{
    /// <summary>
    /// Values are numbered by position: MergeInclusive is 0, MergeExclusive is 1 and Replace is 2.
    /// </summary>
    public enum MergeType : int
    {
        MergeInclusive,
        MergeExclusive,
        Replace
    }

    public enum EncodingType
    {
        ASCII,
        Unicode,
        UTF7,
        UTF8
    }

     /// <summary>
     /// Each value is a kind of change-log entry. Undo and Redo sit alongside data-change kinds
     /// such as RowAdded.
     /// </summary>
     public enum LogCategories
    {
        Undo,
        Redo,
        RowAdded,
        RowDeleted,
        ColChanged,
        TableCleared, 
        Misc
    }
}
