/*
 * Maps a plugin group's name, type and plugin list to XML, and reports emptiness and a display
 * name.
 */
using System.Xml.Serialization;

namespace MHW.Mod.Xml
{
    /// <summary>
    /// 插件组
    /// </summary>
    public class ModPluginGroup : IEmpty
    {
        /// <summary>
        /// 插件组名称
        /// </summary>
        [XmlAttribute("name")]
        public string Name { get; set; }

        /// <summary>
        /// 组类型
        /// </summary>
        [XmlAttribute("type")]
        public GroupTypeEnum Type { get; set; }

        /// <summary>
        /// 包含的插件
        /// </summary>
        [XmlElement("plugins")]
        public ModPluginList Plugins { get; set; }

        public ModPluginGroup( )
        {
            // XML deserialization runs this constructor first, so a missing type attribute leaves
            // SelectAny.
            Type = GroupTypeEnum.SelectAny;
        }

        public bool IsEmpty()
        {
            // Both must hold: a named group with no plugins is not empty.
            return string.IsNullOrEmpty(Name) &&
                   IEmptyEx.IsEmpty(this, Plugins);
        }

        public override string ToString()
        {
            // Null or empty names show as noname.
            if (string.IsNullOrEmpty(Name))
            {
                return "noname";
            }

            return Name;
        }
    }
}
