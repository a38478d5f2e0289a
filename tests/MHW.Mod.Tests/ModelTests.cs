/*
 * xUnit tests that use only in-memory objects. They cover emptiness rules and the implicit
 * conversions that build model parts from strings, arrays and enums. They also check the ToString
 * formats and how a plugin's type is resolved.
 */
using System.Collections.Generic;
using Common;
using MHW.Mod.Xml;
using Xunit;

namespace MHW.Mod.Tests
{
    public class ModelTests
    {
        [Fact]
        public void TellsWhetherAConfigOrAPartIsEmpty()
        {
            // A fresh configuration is not empty, but a fresh group is empty until it has a name.
            Assert.False(new ModuleConfiguration().IsEmpty());
            Assert.True(new ModPluginGroup().IsEmpty());
            Assert.False(new ModPluginGroup() { Name = "g" }.IsEmpty());
            Assert.False(new ModPlugin().IsEmpty());
            // A fresh plugin counts as non-empty only because of its default type descriptor, and
            // clearing that descriptor makes it empty.
            Assert.True(new ModPlugin() { TypeDescriptor = null }.IsEmpty());

            // Assigning an empty dependency to Visible leaves the step empty and its backing field
            // null.
            InstallStep step = new InstallStep() { Visible = new CompositeDependency() };
            Assert.True(step.IsEmpty());
            Assert.Null(step._visible);
            // Once the object returned by Visible gains a flag, the step is non-empty and the
            // backing field holds that same object.
            step.Visible.FlagDependencies = new List<FlagDependency>() { new FlagDependency("a", "1") };
            Assert.False(step.IsEmpty());
            Assert.Same(step.Visible, step._visible);

            IEmpty any = new ModImage();
            // A null object and a null list both count as empty, while a list with one item does
            // not.
            Assert.True(any.IsEmpty<ModImage>(null));
            Assert.True(any.IsEmptyList<ModPlugin>(null));
            Assert.False(any.IsEmptyList(new List<int>() { 1 }));
        }

        [Fact]
        public void BuildsAConfigInCode()
        {
            // Array conversions take the first element as name or source and the second as value
            // or destination, and a third element is ignored.
            FlagDependency flag = new string[] { "f", "v", "ignored" };
            ModFileItem file = new string[] { "a.txt" };
            ModFolderItem folder = new string[] { "dir", "nativePC" };
            ConditionFlag condition = new string[] { "n", "1" };
            Assert.Equal("f=v", flag.ToString());
            Assert.Equal("a.txt", file.Source);
            // A one-element file array leaves Destination null.
            Assert.Null(file.Destination);
            Assert.True(file.IsFile);
            Assert.Equal("dir", folder.Source);
            Assert.Equal("nativePC", folder.Destination);
            Assert.False(folder.IsFile);
            Assert.Equal("n=1", condition.ToString());
            // A null array, an empty array or an empty first element each convert to null rather
            // than to an object.
            foreach (string[] none in new string[][] { null, new string[0], new string[] { "", "v" } })
            {
                Assert.Null((FlagDependency)none);
                Assert.Null((ModFileItem)none);
                Assert.Null((ModFolderItem)none);
                Assert.Null((ConditionFlag)none);
            }

            ModuleTitle title = "Mod";
            ModImage image = "a.png";
            HeaderImage header = "h.png";
            // A null string still yields a CData object, with only its Value null.
            CData nothing = (string)null;
            Assert.Equal("Mod", (string)title);
            Assert.Null((ModuleTitle)(string)null);
            Assert.Equal("a.png", (string)image);
            Assert.Equal("h.png", header.Path);
            Assert.NotNull(nothing);
            Assert.Null(nothing.Value);
            Assert.Equal("text", (string)(CData)"text");

            PluginType required = PluginTypeEnum.Required;
            Assert.Equal(PluginTypeEnum.Required, required.Name);
            // A null PluginType converts to Optional, not Required.
            Assert.Equal(PluginTypeEnum.Optional, (PluginTypeEnum)(PluginType)null);

            PluginGroupList groups = new PluginGroupList();
            ModPluginGroup group = new ModPluginGroup() { Name = "g" };
            // Indexing past the end returns null instead of throwing, and removing a group that is
            // not in the list returns false.
            Assert.Null(groups[0]);
            Assert.False(groups.Remove(group));
            groups.Add(group);
            Assert.Same(group, groups[0]);
            Assert.Equal(1, groups.Count);
            Assert.True(groups.Remove(group));
            Assert.Equal(0, groups.Count);
        }

        [Fact]
        public void GivesTextForms()
        {
            ConditionFlagList flags = new ConditionFlagList() { new ConditionFlag("a", "1"), new ConditionFlag("b", "2") };
            CompositeDependency dependency = new CompositeDependency()
            {
                FlagDependencies = new List<FlagDependency>() { new FlagDependency("a", "1"), new FlagDependency("b", "2") }
            };
            // The list form is the type name, the count, then each flag followed by a comma,
            // trailing comma included.
            Assert.Equal("ConditionFlagList:2,a=1,b=2,", flags.ToString());
            // The dependency form shows the operator, which is And when not set, and only the flag
            // names, not their values.
            Assert.Equal("And; flag=a,b", dependency.ToString());
            // A step or group without a name prints as "noname".
            Assert.Equal("noname", new InstallStep().ToString());
            Assert.Equal("noname", new ModPluginGroup().ToString());
        }

        [Fact]
        public void TellsAPluginsType()
        {
            ModPlugin plugin = new ModPlugin();
            Assert.True(plugin.IsPluginType(PluginTypeEnum.Optional));
            Assert.False(plugin.IsPluginType(PluginTypeEnum.Required));
            // A null descriptor still resolves to Optional, the same as the default one.
            plugin.TypeDescriptor = null;
            Assert.True(plugin.IsPluginType(PluginTypeEnum.Optional));
            plugin.TypeDescriptor = new PluginTypeDescriptor() { Type = PluginTypeEnum.Required };
            Assert.True(plugin.IsPluginType(PluginTypeEnum.Required));
            Assert.False(plugin.IsPluginType(PluginTypeEnum.Optional));
        }
    }
}
