namespace MHW.Mod.Xml
{
    /// <summary>
    /// XmlSerializer reads and writes these by member name, so each member is the word a
    /// ModuleConfig.xml file holds.
    /// </summary>
    public enum OrderEnum
    {
        Ascending,
        Descending,
        Explicit,
        Unspecified
    }

    public enum GroupTypeEnum
    {
        SelectAtLeastOne,
        SelectAtMostOne,
        SelectExactlyOne,
        SelectAll,
        SelectAny
    }

    public enum TextPosition
    {
        Left,
        Right,
        RightOfImage
    }

    public enum InstallState
    {
        Missing,
        Inactive,
        Active
    }

    public enum DependencyOperator
    {
        And,
        Or
    }

    public enum PluginTypeEnum
    {
        Required,
        Optional,
        Recommended,
        NotUsable,
        CouldBeUsable
    }
}
