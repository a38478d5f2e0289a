/*
 * Thin wrappers over XmlSerializer that load a T from a file path and write a T to a path. The
 * stream or writer is disposed whether the call returns or throws.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Common
{
    /// <summary>
    /// Errors are not caught here; the callers decide what a failure means.
    /// </summary>
    public static class XmlSerializeUtil
    {
        public static T DeserializeFormFile<T>(string path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }

        /// <summary>
        /// XmlWriter.Create opens the path for writing, so an existing file is replaced and a
        /// missing directory raises an IOException.
        /// </summary>
        public static void Serializer<T>(T obj, string path, XmlWriterSettings settings, XmlSerializerNamespaces namespaces)
        {
            using (XmlWriter writer = XmlWriter.Create(path, settings))
            {
                new XmlSerializer(typeof(T)).Serialize(writer, obj, namespaces);
            }
        }
    }
}
