/*
 * xUnit tests that write XML to temporary files and load them with ModuleConfiguration.Read. One
 * full sample is checked field by field, saved, re-read and checked again. Other tests cover sort
 * orders for steps, groups and plugins, and failures in Read and Save. AssertFull holds all the
 * field expectations, so the read test and the round-trip test share it.
 */
using System;
using System.IO;
using MHW.Mod.Xml;
using Xunit;

namespace MHW.Mod.Tests
{
    public class ReadSaveTests
    {
        /// <summary>
        /// Touches every part AssertFull checks: CDATA and plain text, mixed-case booleans, a
        /// nested dependencies block, a folder and a file item, one step with a group and plugin,
        /// and a conditional install.
        /// </summary>
        private const string Full = @"<?xml version=""1.0"" encoding=""utf-8""?>
<config xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xsi:noNamespaceSchemaLocation=""schema.xsd"">
  <moduleName position=""Right"" colour=""00FF80"">Mod</moduleName>
  <version>2.0</version>
  <author><![CDATA[Me & you]]></author>
  <description>Plain text</description>
  <moduleImage path=""head.png"" showFade=""false"" showImage=""TRUE"" height=""90"" />
  <moduleDependencies operator=""Or"">
    <fileDependency file=""base.pak"" state=""Inactive"" />
    <flagDependency flag=""lang"" value=""en"" />
    <gameDependency version=""1.0"" />
    <dependencies><flagDependency flag=""x"" value=""1"" /></dependencies>
  </moduleDependencies>
  <requiredInstallFiles>
    <folder source=""core"" destination=""nativePC"" />
    <file source=""a.dll"" priority=""3"" alwaysInstall=""false"" />
  </requiredInstallFiles>
  <installSteps>
    <installStep name=""Step"">
      <visible><flagDependency flag=""lang"" value=""en"" /></visible>
      <optionalFileGroups>
        <group name=""Group"" type=""SelectExactlyOne"">
          <plugins>
            <plugin name=""Plugin"">
              <description>About it</description>
              <image path=""p.png"" />
              <files><file source=""p.txt"" destination=""p.txt"" /></files>
              <conditionFlags><flag name=""picked"">yes</flag></conditionFlags>
              <typeDescriptor>
                <dependencyType>
                  <defaultType name=""NotUsable"" />
                  <patterns>
                    <pattern>
                      <dependencies><flagDependency flag=""lang"" value=""en"" /></dependencies>
                      <type name=""Recommended"" />
                    </pattern>
                  </patterns>
                </dependencyType>
              </typeDescriptor>
            </plugin>
          </plugins>
        </group>
      </optionalFileGroups>
    </installStep>
  </installSteps>
  <conditionalFileInstalls>
    <patterns>
      <pattern>
        <dependencies><flagDependency flag=""picked"" value=""yes"" /></dependencies>
        <files><file source=""extra.txt"" /></files>
      </pattern>
    </patterns>
  </conditionalFileInstalls>
</config>";

        /// <summary>
        /// Each call gets a new GUID-named path in the temp directory. With null xml no file is
        /// written, so the path can be a save target or a file that does not exist.
        /// </summary>
        private static string TempFile(string xml)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            if (xml != null)
            {
                File.WriteAllText(path, xml);
            }
            return path;
        }

        private static void AssertFull(ModuleConfiguration config)
        {
            Assert.Equal("Mod", (string)config.Name);
            Assert.Equal(TextPosition.Right, config.Name.Position);
            // The six hex characters of the colour attribute read as three bytes, two characters
            // per byte.
            Assert.Equal(new byte[] { 0x00, 0xFF, 0x80 }, config.Name.Color);
            Assert.Equal("2.0", config.Version);
            Assert.Equal("Me & you", (string)config.Author);
            Assert.Equal("Plain text", (string)config.Description);
            // The schema location from xsi:noNamespaceSchemaLocation is kept so that Save can
            // write it back.
            Assert.Equal("schema.xsd", config._namespace);
            Assert.Equal("head.png", config.ModuleImage.Path);
            Assert.False(config.ModuleImage.ShowFade);
            // showImage is written as "TRUE" in the sample and still reads as true.
            Assert.True(config.ModuleImage.ShowImage);
            Assert.Equal(90, config.ModuleImage.Height);

            // The property is used under the name MoudleDependencies as declared on the model.
            CompositeDependency dependencies = config.MoudleDependencies;
            Assert.Equal(DependencyOperator.Or, dependencies.Operator);
            Assert.Equal("base.pak", dependencies.FileDependencies[0].File);
            Assert.Equal(InstallState.Inactive, dependencies.FileDependencies[0].State);
            Assert.Equal("lang=en", dependencies.FlagDependencies[0].ToString());
            Assert.Equal("1.0", dependencies.GameDependency.Version);
            Assert.Equal("x=1", dependencies.Dependencies.FlagDependencies[0].ToString());

            Assert.IsType<ModFolderItem>(config.RequiredInstallFiles[0]);
            Assert.Equal("nativePC", config.RequiredInstallFiles[0].Destination);
            // The folder gives no priority or alwaysInstall, so it gets -1 and true, while the
            // file's explicit 3 and false are kept.
            Assert.Equal(-1, config.RequiredInstallFiles[0].Priority);
            Assert.True(config.RequiredInstallFiles[0].AlwaysInstall);
            Assert.IsType<ModFileItem>(config.RequiredInstallFiles[1]);
            Assert.Equal(3, config.RequiredInstallFiles[1].Priority);
            Assert.False(config.RequiredInstallFiles[1].AlwaysInstall);

            InstallStep step = config.InstallSteps[0];
            Assert.Equal("Step", step.Name);
            // The visible block has no operator attribute, so it reports And.
            Assert.Equal("And; flag=lang", step.Visible.ToString());
            ModPluginGroup group = step.OptionalFileGroups[0];
            Assert.Equal("Group", group.Name);
            Assert.Equal(GroupTypeEnum.SelectExactlyOne, group.Type);
            ModPlugin plugin = group.Plugins[0];
            Assert.Equal("Plugin", plugin.Name);
            Assert.Equal("About it", (string)plugin.Description);
            Assert.Equal("p.png", (string)plugin.Image);
            Assert.Equal("p.txt", plugin.Files[0].Source);
            Assert.Equal("picked=yes", plugin.ConditionFlags[0].ToString());
            // The descriptor here has only a dependencyType, and IsPluginType still reports
            // Optional. So the NotUsable default and the Recommended pattern do not feed into it.
            Assert.True(plugin.IsPluginType(PluginTypeEnum.Optional));
            PluginDependencyType types = plugin.TypeDescriptor.DependencyTypes;
            Assert.Equal(PluginTypeEnum.NotUsable, types.DefaultType.Name);
            Assert.Equal(PluginTypeEnum.Recommended, types[0].Type.Name);
            Assert.Equal("And; flag=lang", types[0].Dependencies.ToString());

            Assert.Equal("extra.txt", config.ConditionalFileInstalls[0].Files[0].Source);
            // A conditional install pattern prints the text of its dependency.
            Assert.Equal("And; flag=picked", config.ConditionalFileInstalls[0].ToString());
        }

        [Fact]
        public void ReadsEveryPartOfAConfig()
        {
            AssertFull(ModuleConfiguration.Read(TempFile(Full)));
        }

        [Fact]
        public void SavesWhatReadTakesBack()
        {
            // TempFile(null) only gives a fresh path, and the file is created by Save.
            string saved = TempFile(null);
            Assert.True(ModuleConfiguration.Read(TempFile(Full)).Save(saved));
            // Re-reading the saved file with the same assertions shows that Save writes everything
            // Read takes in.
            AssertFull(ModuleConfiguration.Read(saved));
            string text = File.ReadAllText(saved);
            Assert.Contains("xsi:noNamespaceSchemaLocation=\"schema.xsd\"", text);
            // Save writes CRLF line ends and four-space indentation, and keeps the author's CDATA.
            Assert.Contains("\r\n    <author><![CDATA[Me & you]]></author>", text);
            // Description was plain text in the input but is written back as CDATA.
            Assert.Contains("<description><![CDATA[Plain text]]></description>", text);

            // A config built in code with only defaults checks which attributes Save leaves out.
            ModuleConfiguration built = new ModuleConfiguration();
            built.ModuleImage = "head.png";
            // A one-element folder array gives a folder with no destination.
            built.RequiredInstallFiles = new FileList() { (ModFolderItem)new string[] { "core" } };
            built.InstallSteps = new InstallStepList();
            built.InstallSteps.Items = new System.Collections.Generic.List<InstallStep>()
            {
                new InstallStep() { Name = "Step", Visible = new CompositeDependency() }
            };
            Assert.True(built.Save(saved));
            text = File.ReadAllText(saved);
            // None of these attributes were set from their defaults, so none should appear. A
            // Visible holding an empty dependency should write no visible element.
            foreach (string absent in new string[] { "position=", "colour=", "showFade=", "showImage=", "height=", "priority=", "alwaysInstall=", "installIfUsable=", "<visible" })
            {
                Assert.DoesNotContain(absent, text);
            }
            // The reduced file still reads back, with the step name intact.
            Assert.Equal("Step", ModuleConfiguration.Read(saved).InstallSteps[0].Name);
        }

        [Fact]
        public void ReadKeepsExplicitOrderAndSortsByName()
        {
            // The same three names are in mixed case and out of order, so each order setting gives
            // a different sequence.
            const string plugins = "<plugin name='b' /><plugin name='A' /><plugin name='c' />";
            ModuleConfiguration config = ModuleConfiguration.Read(TempFile("<config><installSteps>"
                + "<installStep name='b step'><optionalFileGroups order='Ascending'>"
                + "<group name='b'><plugins order='Descending'>" + plugins + "</plugins></group>"
                + "<group name='A'><plugins order='Explicit'>" + plugins + "</plugins></group>"
                + "<group name='c'><plugins>" + plugins + "</plugins></group></optionalFileGroups></installStep>"
                + "<installStep name='A step'><optionalFileGroups order='Explicit'>"
                + "<group name='b' /><group name='A' /><group name='c' /></optionalFileGroups></installStep>"
                + "<installStep name='c step' /></installSteps></config>"));
            // Steps carry no order attribute and stay in file order.
            Assert.Equal("b step,A step,c step", string.Join(",", config.InstallSteps.Items));
            PluginGroupList sorted = config.InstallSteps[0].OptionalFileGroups;
            // Ascending sorts the groups by name, A before b. Each group keeps its own plugin list
            // while moving, so sorted[0] is group A.
            Assert.Equal("A,b,c", string.Join(",", sorted.Items));
            // Group A's plugins are Explicit and keep file order.
            Assert.Equal("b,A,c", string.Join(",", sorted[0].Plugins.Items));
            // Group b's plugins are Descending, giving c,b,A.
            Assert.Equal("c,b,A", string.Join(",", sorted[1].Plugins.Items));
            // Group c's plugins have no order attribute and also keep file order.
            Assert.Equal("b,A,c", string.Join(",", sorted[2].Plugins.Items));
            // Groups marked Explicit are not sorted.
            Assert.Equal("b,A,c", string.Join(",", config.InstallSteps[1].OptionalFileGroups.Items));
        }

        [Fact]
        public void ReadAndSaveFailures()
        {
            // Reading a path where no file exists returns null rather than throwing.
            Assert.Null(ModuleConfiguration.Read(TempFile(null)));
            // A non-numeric priority makes deserialization fail, and Read returns null.
            Assert.Null(ModuleConfiguration.Read(TempFile("<config><requiredInstallFiles><file source=\"a\" priority=\"x\" /></requiredInstallFiles></config>")));
            string nowhere = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "out.xml");
            // The GUID directory in this path does not exist, so Save reports false.
            Assert.False(new ModuleConfiguration().Save(nowhere));
            // SaveNoSafe lets the IOException from the missing directory reach the caller.
            Assert.ThrowsAny<IOException>(() => new ModuleConfiguration().SaveNoSafe(nowhere));
        }
    }
}
