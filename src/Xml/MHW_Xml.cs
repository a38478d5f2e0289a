/*
 * Maps the module configuration XML onto XmlSerializer classes rooted at ModuleConfiguration:
 * steps hold plugin groups, plugins carry files, flags and type descriptors, and conditions nest
 * through CompositeDependency. Read deserializes via XmlSerializeUtil and then calls Sort, while
 * Save and SaveNoSafe write the tree back. Optional attributes sit in nullable backing fields.
 * Each is exposed as a typed XmlIgnore property with a default and as a string attribute property
 * that returns null when unset, so the serializer omits the attribute. Most classes implement
 * IEmpty with the IEmptyEx helpers so owners can test for content, and CData writes text as a
 * CDATA section.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Common;
using MHW.Mod;
using System.Text;
using System.IO;

namespace MHW.Mod.Xml
{
    //ModuleConfig.xml
    #region main
    [XmlRoot("config")]
    public class ModuleConfiguration : IEmpty
    {
        /// <summary>
        /// Neither Read nor Save uses this name; both take the full path from the caller.
        /// </summary>
        public const string XML_NAME = "ModuleConfig.xml";
        /// <summary>
        /// XmlSerializer builds instances through this constructor and then overwrites only the
        /// members present in the file. So a file without an author element still ends up with a
        /// non-null Author holding an empty string, and one without the schema attribute keeps the
        /// default location. Name and Author are set through the implicit string conversions of
        /// ModuleTitle and CData.
        /// </summary>
        public ModuleConfiguration()
        {
            Name = "未命名";
            Version = "1.0";
            Author = "";
            _namespace = "https://modbox.example/MHWModConfig.xsd";
        }

        /// <summary>
        /// Bound to the schema-instance namespace, so the xsi prefix registered in SaveNoSafe makes
        /// this appear as xsi:noNamespaceSchemaLocation on the root element.
        /// </summary>
        [XmlAttribute("noNamespaceSchemaLocation", Namespace = "http://www.w3.org/2001/XMLSchema-instance")]
        public string _namespace { get; set; }

        /// <summary>
        /// Element order follows the Order values; 3 is not used, so version is followed directly
        /// by author.
        /// </summary>
        [XmlElement("moduleName", Order = 1)]
        public ModuleTitle Name { get; set; }//module name

        [XmlElement("version", Order = 2)]
        public string Version { get; set; }

        [XmlElement("author", Order = 4)]
        public CData Author { get; set; }

        [XmlElement("description", Order = 5)]
        public CData Description { get; set; }

        [XmlElement("moduleImage", Order = 6)]
        public HeaderImage ModuleImage { get; set; }

        [XmlElement("moduleDependencies", Order = 7)]
        public CompositeDependency MoudleDependencies { get; set; }

        /// <summary>
        /// On write each item takes the element name of its runtime type, folder for ModFolderItem
        /// and file for ModFileItem. On read the element name picks the class, whose constructor
        /// sets IsFile.
        /// </summary>
        [XmlArray("requiredInstallFiles", Order = 8)]
        [XmlArrayItem("folder", typeof(ModFolderItem))]
        [XmlArrayItem("file", typeof(ModFileItem))]
        public FileList RequiredInstallFiles { get; set; }

        [XmlElement("installSteps", Order = 9)]
        public InstallStepList InstallSteps { get; set; }

        [XmlElement("conditionalFileInstalls", Order = 10)]
        public ConditionalFileInstallList ConditionalFileInstalls { get; set; }

        /// <summary>
        /// True only when all five checked members are empty; description, image, dependencies and
        /// conditional installs are not consulted. A freshly constructed configuration is not
        /// empty, because its default Name has text and Author is a non-null CData.
        /// </summary>
        public bool IsEmpty()
        {
            return this.IsEmpty(Name) &&
                string.IsNullOrEmpty(Version) &&
                Author == null &&
                this.IsEmpty(InstallSteps) &&
                this.IsEmptyList(RequiredInstallFiles);
        }

        /// <summary>
        /// Any exception from serializing is swallowed here: only stack traces go to the console
        /// and the caller gets false.
        /// </summary>
        public bool Save(string path)
        {
            try
            {
                SaveNoSafe(path);
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                if (ex.InnerException != null)
                {
                    Console.WriteLine(ex.InnerException.StackTrace);
                }
                return false;
            }
        }

        /// <summary>
        /// Unlike Save, this lets exceptions reach the caller. Output is UTF-8, indented with four
        /// spaces and CRLF line breaks, and the single registered prefix binds xsi for the
        /// schema-location attribute.
        /// </summary>
        public void SaveNoSafe(string path)
        {
            XmlWriterSettings set = new XmlWriterSettings();
            set.Indent = true;
            set.IndentChars = "    ";
            set.NewLineChars = "\r\n";
            set.Encoding = Encoding.UTF8;
            XmlSerializerNamespaces xns = new XmlSerializerNamespaces();
            xns.Add("xsi", "http://www.w3.org/2001/XMLSchema-instance");
            XmlSerializeUtil.Serializer(this, path, set, xns);
        }
        /// <summary>
        /// Returns null both when the file cannot be read or parsed and when deserialization yields
        /// nothing, so callers cannot tell these cases apart. A successful result has already been
        /// sorted, so its list order may differ from the file and Save will write that new order.
        /// </summary>
        public static ModuleConfiguration Read(string path)
        {
            try
            {
                ModuleConfiguration config = XmlSerializeUtil.DeserializeFormFile<ModuleConfiguration>(path);
                if (config == null)
                {
                    return null;
                }
                config.Sort();
                return config;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// These four members carry runtime state only: XmlIgnore keeps them out of the file, and
        /// Read leaves them at their type defaults.
        /// </summary>
        [XmlIgnore]
        public List<String> Files { get; set; }
        [XmlIgnore]
        public String InstallFile { get; set; }
        [XmlIgnore]
        public String TempDir { get; set; }
        [XmlIgnore]
        public bool IsOldConfig { get; set; }

        /// <summary>
        /// Read calls this after loading and Save does not, so Save writes the lists in their
        /// current order. Steps, then the groups in each step, then the plugins in each group are
        /// ordered by name, ignoring case. A list whose order is Explicit or Unspecified keeps its file
        /// order.
        /// </summary>
        public void Sort()
        {
            if (InstallSteps != null)
            {
                // The comparer looks up InstallSteps.Order on each call, and any order that passes
                // this guard and is not Ascending sorts descending. Example with names b, A, c:
                // Ascending gives A, b, c and any other passing value gives c, b, A. List.Sort is
                // not stable, so steps with equal names may change places.
                if (InstallSteps.Order != OrderEnum.Unspecified && InstallSteps.Order != OrderEnum.Explicit && InstallSteps.Items != null)
                {
                    InstallSteps.Items.Sort((InstallStep o1, InstallStep o2) =>
                    {
                        if (InstallSteps.Order == OrderEnum.Ascending)
                        {
                            return string.Compare(o1.Name, o2.Name, true);
                        }
                        else
                        {
                            return string.Compare(o2.Name, o1.Name, true);
                        }
                    });
                }
                // Groups and plugins below are handled even when the step list keeps its file
                // order; each list is sorted by its own Order value only.
                if (InstallSteps.Items != null)
                {
                    foreach (var step in InstallSteps.Items)
                    {
                        // A step lacking either the groups object or its list is skipped.
                        if (step.OptionalFileGroups != null && step.OptionalFileGroups.Items != null)
                        {
                            if (step.OptionalFileGroups.Order != OrderEnum.Unspecified && step.OptionalFileGroups.Order != OrderEnum.Explicit)
                            {
                                step.OptionalFileGroups.Items.Sort((ModPluginGroup o1, ModPluginGroup o2) =>
                                {
                                    if (step.OptionalFileGroups.Order == OrderEnum.Ascending)
                                    {
                                        return string.Compare(o1.Name, o2.Name, true);
                                    }
                                    else
                                    {
                                        return string.Compare(o2.Name, o1.Name, true);
                                    }
                                });
                            }
                            foreach (var group in step.OptionalFileGroups.Items)
                            {
                                // Plugins are sorted per group, whether or not the groups
                                // themselves were reordered.
                                if (group.Plugins != null && group.Plugins.Items != null)
                                {
                                    if (group.Plugins.Order != OrderEnum.Unspecified && group.Plugins.Order != OrderEnum.Explicit)
                                    {
                                        group.Plugins.Items.Sort((ModPlugin o1, ModPlugin o2) =>
                                        {
                                            if (group.Plugins.Order == OrderEnum.Ascending)
                                            {
                                                return string.Compare(o1.Name, o2.Name, true);
                                            }
                                            else
                                            {
                                                return string.Compare(o2.Name, o1.Name, true);
                                            }
                                        });
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Module name text with optional position and colour attributes; the implicit string
    /// conversions let the configuration assign and read it as plain text, mapping null to null
    /// both ways.
    /// </summary>
    public class ModuleTitle : IEmpty
    {
        /// <summary>
        /// Null means the position attribute is absent; both properties below read and write this
        /// one field.
        /// </summary>
        private TextPosition? _Position;

        [XmlIgnore]
        public TextPosition Position
        {
            get
            {
                if (_Position.HasValue)
                {
                    return _Position.Value;
                }
                return TextPosition.Left;
            }
            set
            {
                _Position = value;
            }
        }

        /// <summary>
        /// Writes the enum member's name. On read, Enum.Parse is case-sensitive and throws for an
        /// unknown name; that exception ends deserialization, and ModuleConfiguration.Read then
        /// returns null.
        /// </summary>
        [XmlAttribute("position")]
        public string _position
        {
            get
            {
                if (_Position.HasValue)
                {
                    return _Position.Value + "";
                }
                return null;
            }
            set
            {
                if (value == null)
                {
                    _Position = null;
                }
                else
                {
                    _Position = (TextPosition)Enum.Parse(typeof(TextPosition), value);
                }
            }
        }

        /// <summary>
        /// With the hexBinary type the byte array is written as hex digits, two per byte; a null
        /// array leaves the attribute out.
        /// </summary>
        [XmlAttribute("colour", DataType = "hexBinary")]
        public byte[] Color { get; set; }

        [XmlText]
        public string Value { get; set; }

        /// <summary>
        /// Only the text decides emptiness, so a title with a position or colour but no text counts
        /// as empty.
        /// </summary>
        public bool IsEmpty()
        {
            return string.IsNullOrEmpty(Value);
        }

        public override string ToString()
        {
            return Value;
        }

        public static implicit operator String(ModuleTitle element)
        {
            if (element == null)
            {
                return null;
            }
            else
            {
                return element.Value;
            }
        }

        public static implicit operator ModuleTitle(String text)
        {
            if (text == null)
            {
                return null;
            }
            return new ModuleTitle() { Value = text };
        }
    }
    #endregion

    #region collections
    public class FileList : List<FileSystemItem> { }

    public class ConditionFlagList : List<ConditionFlag>
    {
        /// <summary>
        /// Lists the count, then each flag as name=value followed by a comma; flags a=1 and b with
        /// a null value give ConditionFlagList:2,a=1,b=, with the trailing comma kept.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("ConditionFlagList:" + Count + ",");
            foreach (var f in this)
            {
                sb.Append(f.Name);
                sb.Append("=");
                sb.Append(f.Value);
                sb.Append(",");
            }
            return sb.ToString();
        }
    }

    public class ConditionalInstallPatternList : List<ConditionalInstallPattern> { }

    public class DependencyPatternList : List<DependencyPattern> { }
    #endregion

    #region dependencies
    //file
    public class FileDependency : IEmpty
    {
        /// <summary>
        /// The constructor sets Active, so a fileDependency element without a state attribute keeps
        /// that value.
        /// </summary>
        [XmlAttribute("state")]
        public InstallState State { get; set; }
        [XmlAttribute("file")]
        public string File { get; set; }
        public FileDependency()
        {
            State = InstallState.Active;
        }
        public bool IsEmpty()
        {
            return string.IsNullOrEmpty(File);
        }
    }

    //flag
    public class FlagDependency : IEmpty
    {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor; it leaves both attributes null.
        /// </summary>
        public FlagDependency() : this(null, null) { }
        public FlagDependency(string flag, string value)
        {
            Flag = flag;
            Value = value;
        }

        [XmlAttribute("flag")]
        public string Flag { get; set; }
        [XmlAttribute("value")]
        public string Value { get; set; }

        /// <summary>
        /// Null, an empty array or a blank first entry gives null. One entry f gives Flag f with a
        /// null Value; entries past the second are ignored.
        /// </summary>
        public static implicit operator FlagDependency(string[] args)
        {
            if (args == null || args.Length == 0 || string.IsNullOrEmpty(args[0]))
            {
                return null;
            }
            else
            {
                FlagDependency element = new FlagDependency();
                if (args.Length >= 1)
                {
                    element.Flag = args[0];
                }
                if (args.Length >= 2)
                {
                    element.Value = args[1];
                }
                return element;
            }
        }

        /// <summary>
        /// A null Value prints as nothing, so a flag without a value shows as f=.
        /// </summary>
        public override string ToString()
        {
            return Flag + "=" + Value;
        }
        /// <summary>
        /// Only the flag name matters; a value without a name still counts as empty.
        /// </summary>
        public bool IsEmpty()
        {
            return string.IsNullOrEmpty(Flag);
        }
    }

    //game/fomm
    public class VersionDependency : IEmpty
    {
        [XmlAttribute("version")]
        public String Version { get; set; }

        public bool IsEmpty()
        {
            return string.IsNullOrEmpty(Version);
        }
    }

    /// <summary>
    /// The lists carry XmlElement rather than XmlArray, so their entries appear as repeated
    /// children directly under the parent element with no wrapper. Dependencies nests another
    /// CompositeDependency, so conditions can form a tree of any depth.
    /// </summary>
    public class DependencyTypesGroup : IEmpty
    {
        [XmlElement("fileDependency")]
        public List<FileDependency> FileDependencies;
        [XmlElement("flagDependency")]
        public List<FlagDependency> FlagDependencies;
        [XmlElement("gameDependency")]
        public VersionDependency GameDependency;
        [XmlElement("fommDependency")]
        public VersionDependency FommDependency;
        [XmlElement("dependencies")]
        public CompositeDependency Dependencies;

        /// <summary>
        /// Empty only when every part is missing or empty, checking the nested composite
        /// recursively through its own IsEmpty.
        /// </summary>
        public bool IsEmpty()
        {
            return this.IsEmptyList(FileDependencies) &&
                this.IsEmptyList(FlagDependencies) &&
                this.IsEmpty(GameDependency) &&
                this.IsEmpty(FommDependency) &&
                this.IsEmpty(Dependencies);
        }
    }
    //and or
    public class CompositeDependency : DependencyTypesGroup
    {
        /// <summary>
        /// Written as the enum member's name; the constructor makes And the value for an element
        /// that omits the attribute.
        /// </summary>
        [XmlAttribute("operator")]
        public DependencyOperator Operator;

        public CompositeDependency() : base()
        {
            Operator = DependencyOperator.And;
        }

        /// <summary>
        /// Shows the operator and only the flag names, comma separated; for Or with flags a and b
        /// this gives Or; flag=a,b. File, version and nested dependencies are not shown.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(this.Operator + "; flag=");
            if (this.FlagDependencies != null)
            {
                var first = true;
                foreach (var f in this.FlagDependencies)
                {
                    if (!first)
                    { sb.Append(","); }
                    else { first = false; }
                    sb.Append(f.Flag);
                }
            }
            return sb.ToString();
        }
    }
    #endregion

    #region fileItem
    //file/folder
    public class FileSystemItem : IEmpty
    {
        /// <summary>
        /// Null in each field means its attribute was absent, and the attribute stays absent on
        /// save.
        /// </summary>
        private int? _Priority;
        private bool? _AlwaysInstall;
        private bool? _InstallIfUsable;

        /// <summary>
        /// Set only by the subclass constructors; in the XML the element name folder or file
        /// carries this instead.
        /// </summary>
        [XmlIgnore]
        public bool IsFile { get; protected set; }

        [XmlAttribute("source")]
        public string Source { get; set; }

        [XmlAttribute("destination")]
        public string Destination { get; set; }

        /// <summary>
        /// Reads as -1 when no priority attribute was given.
        /// </summary>
        [XmlIgnore]
        public int Priority
        {
            get
            {
                if (_Priority.HasValue)
                {
                    return _Priority.Value;
                }
                return -1;
            }
            set
            {
                _Priority = value;
            }
        }

        /// <summary>
        /// int.Parse throws on non-numeric text, and that exception propagates out of
        /// deserialization.
        /// </summary>
        [XmlAttribute("priority")]
        public string _priority
        {
            get
            {
                if (_Priority.HasValue)
                {
                    return _Priority.Value + "";
                }
                return null;
            }
            set
            {
                if (value == null)
                {
                    _Priority = null;
                }
                else
                {
                    _Priority = int.Parse(value);
                }
            }
        }

        /// <summary>
        /// An absent attribute reads as true; only an explicit false turns it off.
        /// </summary>
        [XmlIgnore]
        public bool AlwaysInstall
        {
            get
            {
                return _AlwaysInstall == null || _AlwaysInstall.Value;
            }
            set
            {
                _AlwaysInstall = value;
            }
        }

        /// <summary>
        /// Writes lowercase true or false. Reading treats only true, in any letter case, as true,
        /// so false, 1, yes or any other text all become false.
        /// </summary>
        [XmlAttribute("alwaysInstall")]
        public string _alwaysInstall
        {
            get
            {
                if (_AlwaysInstall.HasValue)
                {
                    if (!_AlwaysInstall.Value)
                    {
                        return "false";
                    }
                    return "true";
                }
                return null;
            }
            set
            {
                if (value == null)
                {
                    _AlwaysInstall = null;
                }
                else
                {
                    _AlwaysInstall = "true".Equals(value, StringComparison.OrdinalIgnoreCase);
                }
            }
        }

        /// <summary>
        /// Same default as AlwaysInstall: true unless the attribute explicitly gives another value.
        /// </summary>
        [XmlIgnore]
        public bool InstallIfUsable
        {
            get
            {
                return _InstallIfUsable == null || _InstallIfUsable.Value;
            }
            set
            {
                _InstallIfUsable = value;
            }
        }

        /// <summary>
        /// Parsed and written exactly like _alwaysInstall.
        /// </summary>
        [XmlAttribute("installIfUsable")]
        public string _installIfUsable
        {
            get
            {
                if (_InstallIfUsable.HasValue)
                {
                    if (!_InstallIfUsable.Value)
                    {
                        return "false";
                    }
                    return "true";
                }
                return null;
            }
            set
            {
                if (value == null)
                {
                    _InstallIfUsable = null;
                }
                else
                {
                    _InstallIfUsable = "true".Equals(value, StringComparison.OrdinalIgnoreCase);
                }
            }
        }
        public override string ToString()
        {
            return Source;
        }
        /// <summary>
        /// Only Source counts; destination, priority and the install flags are ignored.
        /// </summary>
        public bool IsEmpty()
        {
            return string.IsNullOrEmpty(Source);
        }
    }

    public class ModFileItem : FileSystemItem
    {
        public ModFileItem() : base()
        {
            IsFile = true;
        }
        /// <summary>
        /// An array holding only a.txt gives Source a.txt with a null Destination, and a second
        /// entry sets Destination. Null, an empty array or a blank first entry gives null.
        /// </summary>
        public static implicit operator ModFileItem(string[] args)
        {
            if (args == null || args.Length == 0 || string.IsNullOrEmpty(args[0]))
            {
                return null;
            }
            else
            {
                ModFileItem element = new ModFileItem();
                if (args.Length >= 1)
                {
                    element.Source = args[0];
                }
                if (args.Length >= 2)
                {
                    element.Destination = args[1];
                }
                return element;
            }
        }
    }
    public class ModFolderItem : FileSystemItem
    {
        public ModFolderItem() : base()
        {
            IsFile = false;
        }
        /// <summary>
        /// Same mapping as the file conversion, but yields a folder item with IsFile false.
        /// </summary>
        public static implicit operator ModFolderItem(string[] args)
        {
            if (args == null || args.Length == 0 || string.IsNullOrEmpty(args[0]))
            {
                return null;
            }
            else
            {
                ModFolderItem element = new ModFolderItem();
                if (args.Length >= 1)
                {
                    element.Source = args[0];
                }
                if (args.Length >= 2)
                {
                    element.Destination = args[1];
                }
                return element;
            }
        }
    }
    #endregion

    #region image
    /// <summary>
    /// Image reference stored as a path attribute; the string conversions map null to null and any
    /// text to a new image.
    /// </summary>
    public class ModImage : IEmpty
    {
        [XmlAttribute("path")]
        public String Path { get; set; }

        /// <summary>
        /// Not serialized; only Path reaches the XML.
        /// </summary>
        [XmlIgnore]
        public string Source;
        public override String ToString()
        {
            return Path;
        }

        public static implicit operator String(ModImage element)
        {
            if (element == null)
            {
                return null;
            }
            else
            {
                return element.Path;
            }
        }

        public static implicit operator ModImage(String text)
        {
            if (text == null)
            {
                return null;
            }
            return new ModImage() { Path = text };
        }
        public bool IsEmpty()
        {
            return string.IsNullOrEmpty(Path);
        }
    }
    /// <summary>
    /// Adds display attributes for the header image; each unset attribute is omitted on save and
    /// reads back through a default.
    /// </summary>
    public class HeaderImage : ModImage
    {
        private bool? _ShowFade;
        private bool? _ShowImage;
        private int? _Height;
        /// <summary>
        /// An absent showFade attribute reads as true.
        /// </summary>
        [XmlIgnore]
        public bool ShowFade
        {
            get
            {
                return _ShowFade == null || _ShowFade.Value;
            }
            set
            {
                _ShowFade = value;
            }
        }
        /// <summary>
        /// Parsed like the FileSystemItem flags: only true, ignoring case, becomes true.
        /// </summary>
        [XmlAttribute("showFade")]
        public string _showFade
        {
            get
            {
                if (_ShowFade.HasValue)
                {
                    if (!_ShowFade.Value)
                    {
                        return "false";
                    }
                    return "true";
                }
                return null;
            }
            set
            {
                if (value == null)
                {
                    _ShowFade = null;
                }
                else
                {
                    _ShowFade = "true".Equals(value, StringComparison.OrdinalIgnoreCase);
                }
            }
        }

        /// <summary>
        /// An absent showImage attribute reads as true.
        /// </summary>
        [XmlIgnore]
        public bool ShowImage
        {
            get
            {
                return _ShowImage == null || _ShowImage.Value;
            }
            set
            {
                _ShowImage = value;
            }
        }
        [XmlAttribute("showImage")]
        public string _showImage
        {
            get
            {
                if (_ShowImage.HasValue)
                {
                    if (!_ShowImage.Value)
                    {
                        return "false";
                    }
                    return "true";
                }
                return null;
            }
            set
            {
                if (value == null)
                {
                    _ShowImage = null;
                }
                else
                {
                    _ShowImage = "true".Equals(value, StringComparison.OrdinalIgnoreCase);
                }
            }
        }

        /// <summary>
        /// Reads as -1 when no height attribute was given; int.Parse in _height throws on
        /// non-numeric text.
        /// </summary>
        [XmlIgnore]
        public int Height
        {
            get
            {
                if (_Height.HasValue)
                {
                    return _Height.Value;
                }
                return -1;
            }
            set
            {
                _Height = value;
            }
        }

        [XmlAttribute("height")]
        public string _height
        {
            get
            {
                if (_Height.HasValue)
                {
                    return _Height.Value + "";
                }
                return null;
            }
            set
            {
                if (value == null)
                {
                    _Height = null;
                }
                else
                {
                    _Height = int.Parse(value);
                }
            }
        }

        /// <summary>
        /// Declared here because the base conversion would produce a plain ModImage, which cannot
        /// be assigned where a HeaderImage is expected.
        /// </summary>
        public static implicit operator HeaderImage(String text)
        {
            if (text == null)
            {
                return null;
            }
            return new HeaderImage() { Path = text };
        }
    }
    #endregion

    #region step
    public class InstallStep : IEmpty
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        /// <summary>
        /// Order 2 places groups after visible in the file, even though visible is declared later.
        /// </summary>
        [XmlElement("optionalFileGroups", Order = 2)]
        public PluginGroupList OptionalFileGroups { get; set; }

        /// <summary>
        /// Returns null for a missing or empty condition, so no visible element is written. An
        /// empty visible element read from a file is kept in Visible but dropped on the next save.
        /// </summary>
        [XmlElement("visible", Order = 1)]
        public CompositeDependency _visible
        {
            get
            {
                if (Visible != null && !Visible.IsEmpty())
                {
                    return Visible;
                }
                return null;
            }
            set
            {
                Visible = value;
            }
        }
        [XmlIgnore]
        public CompositeDependency Visible { get; set; }

        /// <summary>
        /// A step is empty only when it has no name, no groups and no visibility condition.
        /// </summary>
        public bool IsEmpty()
        {
            return string.IsNullOrEmpty(Name) &&
                this.IsEmpty(OptionalFileGroups) &&
                this.IsEmpty(Visible);
        }

        /// <summary>
        /// Falls back to noname so a step without a name still displays text.
        /// </summary>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(Name))
            {
                return "noname";
            }
            return Name;
        }
    }
    /// <summary>
    /// Holds the step elements with an order attribute; the constructor sets Explicit, so a file
    /// without the attribute keeps its step order when Sort runs.
    /// </summary>
    public class InstallStepList : IEmpty
    {
        [XmlAttribute("order")]
        public OrderEnum Order { get; set; }
        /// <summary>
        /// XmlElement on the list makes each installStep a direct child of installSteps.
        /// </summary>
        [XmlElement("installStep")]
        public List<InstallStep> Items { get; set; }
        /// <summary>
        /// Count and the indexer treat a missing list as empty, but once a list exists the indexer
        /// still throws for an out-of-range index.
        /// </summary>
        [XmlIgnore]
        public int Count
        {
            get
            {
                if (Items != null)
                {
                    return Items.Count;
                }
                return 0;
            }
        }

        [XmlIgnore]
        public InstallStep this[int index]
        {
            get
            {
                if (Items == null)
                {
                    return null;
                }
                return Items[index];
            }
        }

        public InstallStepList() : base()
        {
            Order = OrderEnum.Explicit;
        }

        public bool IsEmpty()
        {
            return Count == 0;
        }
    }
    #endregion

    #region plugin
    /// <summary>
    /// Same shape as InstallStepList for group elements, plus Add and Remove that work before any
    /// list exists.
    /// </summary>
    public class PluginGroupList : IEmpty
    {
        [XmlAttribute("order")]
        public OrderEnum Order { get; set; }
        [XmlElement("group")]
        public List<ModPluginGroup> Items { get; set; }
        [XmlIgnore]
        public int Count
        {
            get
            {
                if (Items != null)
                {
                    return Items.Count;
                }
                return 0;
            }
        }

        [XmlIgnore]
        public ModPluginGroup this[int index]
        {
            get
            {
                if (Items == null)
                {
                    return null;
                }
                return Items[index];
            }
        }

        public PluginGroupList() : base()
        {
            Order = OrderEnum.Explicit;
        }

        /// <summary>
        /// Creates the list on first use, so a list built in code needs no setup before adding.
        /// </summary>
        public void Add(ModPluginGroup group)
        {
            if (Items == null)
            {
                Items = new List<ModPluginGroup>();
            }
            Items.Add(group);
        }

        public bool IsEmpty()
        {
            return Count == 0;
        }

        /// <summary>
        /// Returns false when there is no list or the group is not in it.
        /// </summary>
        public bool Remove(ModPluginGroup group)
        {
            if (Items == null)
            {
                return false;
            }
            return Items.Remove(group);
        }
    }

    public class ModPlugin : IEmpty
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlElement("description", Order = 1)]
        public CData Description { get; set; }

        [XmlElement("image", Order = 2)]
        public ModImage Image { get; set; }

        [XmlArray("files", Order = 3)]
        [XmlArrayItem("folder", typeof(ModFolderItem))]
        [XmlArrayItem("file", typeof(ModFileItem))]
        public FileList Files;

        /// <summary>
        /// Each flag is written as a flag element inside conditionFlags.
        /// </summary>
        [XmlArray("conditionFlags", Order = 4)]
        [XmlArrayItem("flag", typeof(ConditionFlag))]
        public ConditionFlagList ConditionFlags;

        [XmlElement("typeDescriptor", Order = 5)]
        public PluginTypeDescriptor TypeDescriptor { get; set; }

        /// <summary>
        /// The implicit conversion from PluginTypeEnum creates the PluginType. Because
        /// PluginType.IsEmpty is always false, this default descriptor makes a new plugin
        /// non-empty.
        /// </summary>
        public ModPlugin()
        {
            TypeDescriptor = new PluginTypeDescriptor()
            {
                Type = PluginTypeEnum.Optional
            };
        }
        /// <summary>
        /// All six checks must pass, so any plugin whose descriptor holds a Type, as the
        /// constructor provides, is not empty.
        /// </summary>
        public bool IsEmpty()
        {
            return string.IsNullOrEmpty(Name) &&
                Description == null &&
                Image == null &&
                this.IsEmptyList(Files) &&
                this.IsEmptyList(ConditionFlags) &&
                this.IsEmpty(TypeDescriptor);
        }
        /// <summary>
        /// A missing descriptor or type counts as Optional. Otherwise the PluginType converts
        /// implicitly to its enum value for the comparison, so the method answers true only for
        /// that same value.
        /// </summary>
        public bool IsPluginType(PluginTypeEnum type)
        {
            if (TypeDescriptor == null || TypeDescriptor.Type == null)
            {
                return type == PluginTypeEnum.Optional;
            }
            return type == TypeDescriptor.Type;
        }

        public override string ToString()
        {
            return Name;
        }
    }
    /// <summary>
    /// Plugin list with an order attribute defaulting to Explicit; Count and the indexer treat a
    /// missing list as empty.
    /// </summary>
    public class ModPluginList : IEmpty
    {
        [XmlAttribute("order")]
        public OrderEnum Order { get; set; }
        [XmlElement("plugin")]
        public List<ModPlugin> Items { get; set; }
        [XmlIgnore]
        public int Count
        {
            get
            {
                if (Items != null)
                {
                    return Items.Count;
                }
                return 0;
            }
        }

        [XmlIgnore]
        public ModPlugin this[int index]
        {
            get
            {
                if (Items == null)
                {
                    return null;
                }
                return Items[index];
            }
        }

        public ModPluginList() : base()
        {
            Order = OrderEnum.Explicit;
        }

        public bool IsEmpty()
        {
            return Count == 0;
        }
    }
    #endregion

    #region plugintype
    /// <summary>
    /// Wraps a PluginTypeEnum as a name attribute; both the default instance and a null instance
    /// mean Optional.
    /// </summary>
    public class PluginType : IEmpty
    {
        [XmlAttribute("name")]
        public PluginTypeEnum Name { get; set; }
        public PluginType()
        {
            Name = PluginTypeEnum.Optional;
        }
        public PluginType(PluginTypeEnum name)
        {
            Name = name;
        }

        /// <summary>
        /// Always false, so any owner that holds a non-null PluginType, such as DependencyPattern,
        /// PluginDependencyType or PluginTypeDescriptor, is never empty.
        /// </summary>
        public bool IsEmpty()
        {
            return false;
        }

        public static implicit operator PluginTypeEnum(PluginType element)
        {
            if (element == null)
            {
                return PluginTypeEnum.Optional;
            }
            return element.Name;
        }

        /// <summary>
        /// Each conversion creates a new instance.
        /// </summary>
        public static implicit operator PluginType(PluginTypeEnum name)
        {
            return new PluginType(name);
        }
    }
    /// <summary>
    /// Pairs a dependency tree with a type; it is empty only when both are missing or empty.
    /// </summary>
    public class DependencyPattern : IEmpty
    {
        [XmlElement("dependencies")]
        public CompositeDependency Dependencies { get; set; }

        [XmlElement("type")]
        public PluginType Type { get; set; }

        public bool IsEmpty()
        {
            return this.IsEmpty(Type) && this.IsEmpty(Dependencies);
        }
    }

    /// <summary>
    /// Holds a default type and a list written as patterns with pattern children; Count and the
    /// indexer treat a missing list as empty.
    /// </summary>
    public class PluginDependencyType : IEmpty
    {
        //defaultType
        [XmlElement("defaultType")]
        public PluginType DefaultType { get; set; }

        //pattern
        [XmlArray("patterns")]
        [XmlArrayItem("pattern")]
        public DependencyPatternList Items { get; set; }

        [XmlIgnore]
        public int Count
        {
            get
            {
                if (Items != null)
                {
                    return Items.Count;
                }
                return 0;
            }
        }

        [XmlIgnore]
        public DependencyPattern this[int index]
        {
            get
            {
                if (Items == null)
                {
                    return null;
                }
                return Items[index];
            }
        }
        public bool IsEmpty()
        {
            return this.IsEmpty(DefaultType) && this.IsEmptyList(Items);
        }
    }
    public class PluginTypeDescriptor : IEmpty
    {
        /// <summary>
        /// Order places dependencyType before type within typeDescriptor.
        /// </summary>
        [XmlElement("dependencyType", Order = 1)]
        public PluginDependencyType DependencyTypes { get; set; }
        [XmlElement("type", Order = 2)]
        public PluginType Type { get; set; }
        public bool IsEmpty()
        {
            return this.IsEmpty(DependencyTypes) && this.IsEmpty(Type);
        }
    }
    #endregion

    #region condition
    /// <summary>
    /// Name is the attribute and Value the element text, so a flag is written as a flag element
    /// whose body is the value.
    /// </summary>
    public class ConditionFlag : IEmpty
    {
        [XmlAttribute("name")]
        public String Name { get; set; }

        [XmlText]
        public String Value { get; set; }

        public ConditionFlag() { }
        public ConditionFlag(string name, string value)
        {
            Name = name;
            Value = value;
        }
        public override String ToString()
        {
            return Name + "=" + Value;
        }

        /// <summary>
        /// Only the name decides emptiness.
        /// </summary>
        public bool IsEmpty()
        {
            return string.IsNullOrEmpty(Name);
        }

        /// <summary>
        /// Same mapping as the other array conversions: entries n and v give Name n and Value v,
        /// and a missing or blank first entry gives null.
        /// </summary>
        public static implicit operator ConditionFlag(String[] args)
        {
            if (args == null || args.Length == 0 || string.IsNullOrEmpty(args[0]))
            {
                return null;
            }
            else
            {
                ConditionFlag element = new ConditionFlag();
                if (args.Length >= 1)
                {
                    element.Name = args[0];
                }
                if (args.Length >= 2)
                {
                    element.Value = args[1];
                }
                return element;
            }
        }
    }
    #endregion

    #region condition(ttw\opc\cbbe
    /// <summary>
    /// Pairs a dependency tree with a file list; it is empty only when both are missing or empty.
    /// </summary>
    public class ConditionalInstallPattern : IEmpty
    {
        [XmlElement("dependencies")]
        public CompositeDependency Dependencies { get; set; }

        /// <summary>
        /// The XmlArrayItem attributes choose the folder or file class from each child's element
        /// name.
        /// </summary>
        [XmlArray("files")]//各种文件，xml反序列类未知
        [XmlArrayItem("folder", typeof(ModFolderItem))]
        [XmlArrayItem("file", typeof(ModFileItem))]
        public FileList Files { get; set; }

        public bool IsEmpty()
        {
            return this.IsEmptyList(Files) && this.IsEmpty(Dependencies);
        }

        /// <summary>
        /// Uses CompositeDependency.ToString through string concatenation; a null Dependencies
        /// gives an empty string.
        /// </summary>
        public override string ToString()
        {
            return this.Dependencies + "";
        }
    }
    /// <summary>
    /// Unlike the step, group and plugin lists, it has no order attribute, and Sort does not touch
    /// it.
    /// </summary>
    public class ConditionalFileInstallList : IEmpty
    {
        [XmlArray("patterns")]
        [XmlArrayItem("pattern")]
        public ConditionalInstallPatternList Items;
        [XmlIgnore]
        public int Count
        {
            get
            {
                if (Items != null)
                {
                    return Items.Count;
                }
                return 0;
            }
        }

        [XmlIgnore]
        public ConditionalInstallPattern this[int index]
        {
            get
            {
                if (Items == null)
                {
                    return null;
                }
                return Items[index];
            }
        }

        public bool IsEmpty()
        {

            return Items == null || Items.Count == 0;
        }
    }
    #endregion
}


namespace Common
{
    /// <summary>
    /// Custom XML handling so the text is written inside a CDATA section; the value cannot be
    /// changed after construction or ReadXml.
    /// </summary>
    public class CData : IXmlSerializable
    {
        private string m_Value;
        public CData() { }

        public CData(string p_Value)
        {
            m_Value = p_Value;
        }

        public string Value
        {
            get { return m_Value; }
        }
        /// <summary>
        /// ReadElementContentAsString returns the element's text whether it was stored as CDATA or
        /// as plain text. It also moves the reader past the end tag, which IXmlSerializable
        /// requires.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            m_Value = reader.ReadElementContentAsString();
        }
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteCData(m_Value);
        }

        /// <summary>
        /// Returning null is the usual IXmlSerializable choice when no schema is supplied.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return (null);
        }

        public override string ToString()
        {
            return m_Value;
        }

        /// <summary>
        /// A null CData converts to a null string rather than throwing.
        /// </summary>
        public static implicit operator String(CData element)
        {
            if (element == null)
            {
                return null;
            }
            else
            {
                return element.m_Value;
            }
        }

        /// <summary>
        /// Unlike the other conversions, a null string still yields a CData object holding a null
        /// value, so ModuleConfiguration.IsEmpty sees such an Author as present.
        /// </summary>
        public static implicit operator CData(String text)
        {
            return new CData(text);
        }
    }
}
