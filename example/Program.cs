/*
 * Reads the first argument with ModuleConfiguration.Read, prints the header fields and then walks
 * steps, groups and plugins. It writes the result to the second argument with Save. Exit code 2
 * means a wrong argument count, 1 means the read or the save failed, and 0 means the save
 * succeeded.
 */
using System;
using MHW.Mod.Xml;

namespace MHW.Mod.Example
{
    /// <summary>
    /// Reads a ModuleConfig.xml, prints it in the order Read leaves it, and saves it again:
    /// dotnet run --project example -- IN.xml OUT.xml
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Exactly two paths are needed, so passing one or three arguments prints the usage
            // line and exits with 2.
            if (args.Length != 2)
            {
                Console.WriteLine("usage: Example IN.xml OUT.xml");
                return 2;
            }
            // Read reports failure by returning null rather than throwing, so the null check below
            // is the only error path.
            ModuleConfiguration config = ModuleConfiguration.Read(args[0]);
            if (config == null)
            {
                Console.WriteLine("could not read " + args[0]);
                return 1;
            }
            Console.WriteLine("module: " + config.Name);
            Console.WriteLine("version: " + config.Version);
            Console.WriteLine("author: " + config.Author);
            // Any level of the step, group and plugin tree may be absent, so each list wrapper and
            // its Items are null-checked before looping and the loop skips to the next entry when
            // one is missing.
            if (config.InstallSteps != null && config.InstallSteps.Items != null)
            {
                foreach (InstallStep step in config.InstallSteps.Items)
                {
                    Console.WriteLine("step: " + step);
                    if (step.OptionalFileGroups == null || step.OptionalFileGroups.Items == null)
                    {
                        continue;
                    }
                    foreach (ModPluginGroup group in step.OptionalFileGroups.Items)
                    {
                        Console.WriteLine("  group: " + group + " (" + group.Type + ")");
                        if (group.Plugins == null || group.Plugins.Items == null)
                        {
                            continue;
                        }
                        foreach (ModPlugin plugin in group.Plugins.Items)
                        {
                            // IsPluginType is read from the plugin's descriptor, and a plugin
                            // without one counts as Optional, so only an explicit Required
                            // descriptor adds the suffix.
                            Console.WriteLine("    plugin: " + plugin + (plugin.IsPluginType(PluginTypeEnum.Required) ? " (required)" : ""));
                        }
                    }
                }
            }
            // Save returns false instead of throwing, for example when the target directory does
            // not exist, so its result alone picks the message and the exit code.
            bool saved = config.Save(args[1]);
            Console.WriteLine(saved ? "saved " + args[1] : "could not save " + args[1]);
            return saved ? 0 : 1;
        }
    }
}
