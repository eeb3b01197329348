/*
 * Maps each folder id to a Unity or system directory and wraps it in one Folder class. Folder
 * resolves paths under that root and reads and writes with System.IO, parsing XML with XmlDocument
 * and objects with the Json serializer. GetFolder covers every id by falling through to
 * GetMutableFolder, so an id that neither switch knows ends in the read-only exception.
 */
using System;
using System.IO;
using System.Xml;
using PrineFen.Foundation.Serialization;
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// Folders of the device file system: app data and temp are writable; resources and documents
    /// are read-only and come through GetFolder only.
    /// </summary>
    internal class UnityFileSystem : UnityServiceManager, IFileSystem
    {
        public override string Name { get { return "FileSystem"; } }

        public IDataFolder GetFolder(FolderId folderId)
        {
            switch (folderId)
            {
                case FolderId.ApplicationResources:
                    return new Folder(Application.streamingAssetsPath);
                case FolderId.Documents:
                    return new Folder(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
                default:
                    return GetMutableFolder(folderId);
            }
        }

        /// <summary>
        /// Only app data and temp can be written; asking here for resources or documents throws
        /// instead of handing back a writable folder, even though the same Folder class serves
        /// both.
        /// </summary>
        public IMutableFolder GetMutableFolder(FolderId folderId)
        {
            switch (folderId)
            {
                case FolderId.ApplicationData:
                    return new Folder(Application.persistentDataPath);
                case FolderId.ApplicationTemp:
                    return new Folder(Application.temporaryCachePath);
                default:
                    // Also reached from GetFolder for any id it does not list, so the message says
                    // read-only there too.
                    throw new ArgumentException(string.Format("Folder '{0}' is read-only", folderId), "folderId");
            }
        }

        /// <summary>A folder; file paths are relative to its root, objects are read as JSON.</summary>
        private class Folder : IMutableFolder
        {
            private readonly string _root;

            public Folder(string root)
            {
                _root = root;
            }

            public string ReadText(string filePath) { return File.ReadAllText(GetPath(filePath)); }

            public byte[] ReadBytes(string filePath) { return File.ReadAllBytes(GetPath(filePath)); }

            public XmlDocument ReadXml(string filePath)
            {
                var document = new XmlDocument();
                document.Load(GetPath(filePath));
                return document;
            }

            public object ReadObject(string filePath, Type objectType) { return Json.Deserialize(ReadText(filePath), objectType); }

            /// <summary>
            /// Goes through ReadObject, so the JSON is deserialized as T and then cast.
            /// </summary>
            public T Read<T>(string filePath) where T : class { return (T)ReadObject(filePath, typeof(T)); }

            public bool FileExists(string filePath) { return File.Exists(GetPath(filePath)); }

            public void WriteText(string filePath, string text) { File.WriteAllText(GetPath(filePath), text); }

            public void WriteBytes(string filePath, byte[] binaryData) { File.WriteAllBytes(GetPath(filePath), binaryData); }

            public void WriteXml(string filePath, XmlDocument xmlDocument) { xmlDocument.Save(GetPath(filePath)); }

            public void CreateFolder(string path) { Directory.CreateDirectory(GetPath(path)); }

            public bool FolderExists(string path) { return Directory.Exists(GetPath(path)); }

            /// <summary>
            /// Path.Combine returns the second path unchanged when it is rooted, so an absolute
            /// file path is used as it stands rather than under the folder.
            /// </summary>
            private string GetPath(string path) { return Path.Combine(_root, path); }
        }
    }
}
