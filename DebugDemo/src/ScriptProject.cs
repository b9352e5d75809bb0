using System;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using System.IO;

namespace DebugDemo
{
    /// <summary>
    /// Represents a project file, in XML format.
    /// </summary>
    public class ScriptProject
    {
        private string name;
        private IList<string> fileNames;

        #region Parse XML files into an object model
        /// <summary>
        /// Walks every node depth-first. The Project node's xmlns is kept so that elements added
        /// later share its namespace.
        /// </summary>
        private void ProcessXmlNode(System.Xml.XmlNode node)
        {
            if (node == null)
                return;
            XmlNode subNode = null;
            switch (node.Name)
            {
                case "Project":
                    subNode = node.Attributes.GetNamedItem("xmlns");
                    if (subNode != null)
                        xmlNamespace = subNode.Value;
                    break;
                case "Compile":
                    subNode = node.Attributes.GetNamedItem("Include");
                    if (subNode != null)
                    {
                        // Include values are relative to the project file's directory, so name
                        // must be set before parsing. Entries are appended to the existing list
                        // and never cleared.
                        string fileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(name), subNode.Value);
                        fileNames.Add(fileName);
                    }
                    break;
			}
            if (node.HasChildNodes)
                foreach (XmlNode childNode in node.ChildNodes)
                    ProcessXmlNode(childNode);
        }

        private bool RemoveUnit(System.Xml.XmlNode node, string unitName)
        {
            bool result = false;
            if (node == null)
                return result;

            XmlNode subNode = null;
            string fileName = null;
            switch (node.Name)
            {
                case "Compile":
                    subNode = node.Attributes.GetNamedItem("Include");
                    if (subNode != null)
                    {
                        fileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(name), subNode.Value);
                        // Matches on file name only, so the first Compile entry with that file
                        // name is removed, whatever its folder.
                        if (System.IO.Path.GetFileName(unitName) == System.IO.Path.GetFileName(fileName))
                        {
                            node.ParentNode.RemoveChild(node);
                            result = true;
                        }
                    }
                    break;
            }
            if (!result && node.HasChildNodes)
                foreach (XmlNode childNode in node.ChildNodes)
                {
                    // Stops at the first removal. This also ends the enumeration of the collection
                    // that has just changed.
                    result = RemoveUnit(childNode, unitName);
                    if (result)
                        break;
                }

            return result;
        }
        #endregion

        /// <summary>
        /// Initialises a new instance of the <see cref="ScriptProject"/> class.
        /// </summary>
        public ScriptProject()
        {
            fileNames = new List<string>(); 
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="ScriptProject"/> class with the specified name.
        /// </summary>
        public ScriptProject(string name)
            : this()
        {
            this.name = name;
        }

        /// <summary>
        /// Pre-order search that returns the first node, the given one included, whose qualified
        /// name equals nodeName.
        /// </summary>
        private static XmlNode GetNodeByName(XmlNode node, string nodeName)
        {
            XmlNode result;
            if (node != null)
            {
                result = (node.Name == nodeName) ? node : null;
                if (result != null)
                    return result;
                if (node.HasChildNodes)
                    foreach (XmlNode childNode in node.ChildNodes)
                    {
                        result = GetNodeByName(childNode, nodeName);
                        if (result != null)
                            return result;
                    }
            }
            return null;            
        }

        private string xmlNamespace = String.Empty;

        /// <summary>
        /// Loads the project.
        /// </summary>
        /// <param name="doc">An XmlDocument instance.</param>
        private void LoadProject(XmlDocument doc)
        {
            if (doc != null)
                ProcessXmlNode(doc);
        }
        
        protected void OnNameChanged()
        {
        }

        protected void OnFileNamesChanged()
        {
        }

        /// <summary>
        /// Gets or sets the name of the project.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get { return name; }
            set 
            { 
                if (name != value)
                {
                    name = value;
                    OnNameChanged();
                }
            }
        }

        /// <summary>
        /// Loads the project from a file.
        /// </summary>
        /// <param name="name">The name (path) of the file.</param>
        public void LoadProject(string name)
        {
            // The name is kept even when the file is missing. In that case the file list is left
            // as it was.
            this.name = name;
            System.IO.FileInfo fi = new System.IO.FileInfo(name);
            if (fi.Exists)
            {
                XmlDocument doc = new System.Xml.XmlDocument();
                // No resolver, so external DTDs and entities are not fetched while loading.
                doc.XmlResolver = null;
                doc.Load(name);
                LoadProject(doc);
            }
        }

        /// <summary>
        /// Gets or sets the collection of top-level file/module names.
        /// </summary>
        /// <value>An array of names.</value>
        public IList<string> FileNames
        {
            get { return fileNames; }
            set 
            { 
                // Reference comparison, so assigning the same list instance does not raise the
                // change hook.
                if (fileNames != value)
                {
                    fileNames = value;
                    OnFileNamesChanged();
                }
            }
        }

        /// <summary>
        /// Returns a relative path refrence for a given path.
        /// </summary>
        /// <param name="absolutePath">The absolute path.</param>
        /// <param name="relativeTo">The absolute path to the directory the relative path is relative to.</param>
        /// <returns>A relative reference to the absolute path.</returns>
        /// <remarks>This can be used to produce paths in import or include statements that are relative to the source file within a project.</remarks>
        /// <exception cref="System.ArgumentException">Paths do not have a common base.</exception>
        private string RelativePath(string absolutePath, string relativeTo)
        {
            // Splits on backslashes only and compares case-sensitively. Example: "C:\proj\demo"
            // against "C:\proj\lib" has its common root at "proj" and gives "..\lib".
            string[] absoluteDirs = absolutePath.Split('\\');
            string[] relativeDirs = relativeTo.Split('\\');
            // Get the shortest of the two paths
            int length = absoluteDirs.Length < relativeDirs.Length ? absoluteDirs.Length : relativeDirs.Length;
            // Use to determine where in the loop we exited
            int lastCommonRoot = -1;
            int index;
            // Find common root
            for (index = 0; index < length; index++)
            	if ((absoluteDirs[index] == relativeDirs[index]))
            	{
            		lastCommonRoot = index;
            	}
            	else
            	{
            		break;
            	}
            // If we didn't find a common prefix then throw
            if (lastCommonRoot == -1)
                throw new ArgumentException("Paths do not have a common base");
            // Build up the relative path
            StringBuilder relativePath = new StringBuilder();
            // Add on the ..
            for (index = lastCommonRoot + 1; index < absoluteDirs.Length; index++)
                if (absoluteDirs[index].Length > 0)
                    relativePath.Append("..\\");
            // Add on the folders
            for (index = lastCommonRoot + 1; index < relativeDirs.Length - 1; index++)
                relativePath.Append(relativeDirs[index] + "\\");
            if (lastCommonRoot < relativeDirs.Length - 1)
                relativePath.Append(relativeDirs[relativeDirs.Length - 1]);
            return relativePath.ToString();
        }

        /// <summary>
        /// Adds the newly added unit to the project. If the updated project file does not exist, nothing happens.
        /// </summary>
        /// <param name="unitName">Name of the unit.</param>
        public void AddUnit(string unitName)
        {
			if (!String.IsNullOrEmpty(name))
			{
				FileInfo fi = new FileInfo(name);
				if (fi.Exists)
				{
				    XmlDocument doc = new XmlDocument();
				    doc.XmlResolver = null;
					// Loading is outside the try, so a load failure propagates and nothing is
					// saved.
					doc.Load(name);
					try
					{


						XmlNode projectNode = GetNodeByName(doc, "Project");
						if (projectNode != null)
						{
							xmlNamespace = projectNode.NamespaceURI;
							// The first Compile element's parent is reused, so the new entry joins
							// the existing item group.
							XmlNode unitNode = GetNodeByName(doc, "Compile");
							if (unitNode != null)
								unitNode = unitNode.ParentNode;
							 
							if ((unitNode == null))
							{
							    // Created in the project's namespace so it serialises without an
							    // empty xmlns declaration.
							    unitNode = doc.CreateElement("ItemGroup", this.xmlNamespace);
							    projectNode.AppendChild(unitNode);
							}
							
							XmlElement newFile = doc.CreateElement("Compile", this.xmlNamespace);
							XmlAttribute fileAttr = doc.CreateAttribute("Include");
							string absFileDir = Path.GetDirectoryName(name);
							string unitDir = Path.GetDirectoryName(unitName);
                            // Same directory gives a bare file name. RelativePath is only called
                            // when the directories differ.
                            if (unitDir == absFileDir)
								fileAttr.Value = Path.GetFileName(unitName);
							else
							{
								string relFileDir = RelativePath(absFileDir, unitDir);
								fileAttr.Value = Path.Combine(relFileDir, Path.GetFileName(unitName));
						    }
						    newFile.Attributes.Append(fileAttr);
						    unitNode.AppendChild(newFile);
						    // Only the in-memory list is deduplicated. The XML entry is appended
						    // even if the file is already listed.
						    if (!fileNames.Contains(unitName))
						    	fileNames.Add(unitName);
					    }
				    }
				    finally
				    {
				    	// Runs even when RelativePath throws, so the file is rewritten in that
				    	// case as well.
				    	doc.Save(name);
				    }				    
				}
			}
        }
        
        /// <summary>
        /// Removes a newly added unit from the project. If the updated project file does not exist, nothing happens.
        /// </summary>
        /// <param name="unitName">Name of the unit.</param>
        public void RemoveUnit(string unitName)
        {
			if (!String.IsNullOrEmpty(name))
			{
				FileInfo fi = new FileInfo(name);
				if (fi.Exists)
				{
				    XmlDocument doc = new XmlDocument();
				    doc.XmlResolver = null;
					doc.Load(name);				    
					try
					{
						RemoveUnit(doc, unitName);
					    // Path.Combine returns unitName unchanged when it is rooted, so absolute
					    // names added by AddUnit still match here.
					    string fileName = Path.Combine(Path.GetDirectoryName(name), unitName);
					    if (fileNames.Contains(fileName))
					    	fileNames.Remove(fileName);
				    }
				    finally
				    {
				    	doc.Save(name);
				    }				    
				}
			}
        }

    }
}
