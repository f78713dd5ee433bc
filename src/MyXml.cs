using UnityEngine;
using System.Xml;
using System.Collections.Generic;
using System.Collections;
using System.Security.Cryptography;
using System.IO;
using System.Xml.Serialization;


/// <summary>
/// Wraps an XmlDocument and registers it by name in a static table, so the static loaders reuse the
/// same instance until Release is called.
/// </summary>
public class MyXml {
    private XmlDocument mXml;
    private string mName = string.Empty;

    public MyXml(string name)
    {
        this.mXml = new XmlDocument();
        // With no resolver, external DTDs and entities are not fetched during Load.
        this.mXml.XmlResolver = null;
        this.mName = name;
        // A duplicate name only warns. The table entry is then overwritten, so the static loaders
        // stop returning the earlier instance.
        if (mHash.Contains(this.mName))
        {
            Debug.LogWarning(string.Format("*MyXml warning - name [ {0} ] is already use", name));
        }
        
        mHash[this.mName] = this;
    }

    /// <summary>
    /// Shared by all instances. Entries stay referenced until Release, and a missing key reads back
    /// as null.
    /// </summary>
    private static Hashtable mHash = new Hashtable();

    #region LoadXXX is use for online project
    /// <summary>
    /// Loads from path.
    /// </summary>
    /// <returns><c>true</c>, if from path  actual file path of xml file.
    /// <c>false</c> otherwise.</returns>
    /// <param name="path">Path.</param>
    public bool LoadFromPath(string path)
    {
        if (!string.IsNullOrEmpty(path))
        {
            try
            {
                // Only FileNotFoundException is caught. Parse errors and missing directories
                // propagate to the caller.
                this.mXml.Load(path);
                return true;
            }
            catch (FileNotFoundException ex)
            {
                Debug.Log("*MyXml LoadFromPath exception : " + ex.Message);
                return false;
                
            }
        }
        return false;
    }

    /// <summary>
    /// Loads from string.
    /// </summary>
    /// <returns><c>true</c>, if from string was loaded, <c>false</c> otherwise.</returns>
    /// <param name="content">Content.</param>
    public bool LoadFromString(string content)
    {
        if (!string.IsNullOrEmpty(content))
        {
            try
            {
                // The old content is cleared before parsing, so after an XmlException the document
                // is left without the previous content.
                this.mXml.RemoveAll();
                this.mXml.LoadXml(content);
                return true;
            }
            catch (XmlException ex)
            {
                Debug.Log("*MyXml LoadFromString exception : " + ex.Message);
                return false;
            }
        }
        return false;
    }
    #endregion
    #region Element Manager

    /// <summary>
    /// Creates xml element And appends it to node.
    /// </summary>
    /// <returns>
    /// <param name="name">
    /// The Element name.
    /// </param>
    /// <param name="innerText">
    /// Inner text.
    /// </param>
    /// <param name="attribute">
    /// Attribute. MUST BE 2n. if not, will skip attribute
    /// </param>
    /// </returns>
    public XmlElement AddElement(XmlNode node, string name, string innerText, params string[] attribute)
    {
        if (node == null)
        {
            // A null node appends at the document root. An XmlDocument holds only one root
            // element, so a second root append throws.
            node = this.mXml;
        }
        XmlElement element = this.mXml.CreateElement(name);
        node.AppendChild(element);
        if (!string.IsNullOrEmpty(innerText))
        {
            element.InnerText = innerText;
        }
        // With an odd count the element is still created and appended, and only the attributes are
        // skipped. Zero attributes fall through silently.
        if (attribute == null || attribute.Length % 2 != 0)
        {
            Debug.Log("attribute count must be 2n");
            return element;
        }
        // Pairs are name then value. For example, ("id","3","type","a") sets id="3" and type="a".
        for (int i = 0; i < attribute.Length; i += 2)
        {
            element.SetAttribute(attribute[i], attribute[i + 1]);
        }
        return element;
    }
    /// <summary>
    /// Gets the Element by name and attribute.
    /// </summary>
    /// <returns>
    /// </returns>
    /// <param name='name'>
    /// Name.
    /// </param>
    /// <param name='attribute'>
    /// Attribute. MUST BE 2n
    /// </param>
    /// <remarks>
    /// 1. if name is valid but attribute is wrong , will return element with name only.
    /// 2. if name is valid without any attribute, will return element with name.
    /// </remarks>
    public XmlElement GetElement(string name, params string[] attribute)
    {
        // name is an XPath expression evaluated from the document node, for example "root/item".
        XmlNodeList lst = this.mXml.SelectNodes(name);
        //over 2 element is mean wrong attribute
        if (attribute == null || attribute.Length == 0 || attribute.Length % 2 != 0)
        {
            if (lst != null && lst.Count > 0)
            {
                // The cast throws if the first match is not an element, for example when the XPath
                // selects an attribute.
                return (XmlElement)lst[0];
            }
            return null;
        }
        foreach (XmlNode item in lst)
        {
            XmlElement element = (XmlElement)item;
            //start check all attribute is match.
            bool match = false;
            for (int i = 0; i < attribute.Length; i += 2)
            {
                // match is reset for each pair. An element is returned only if every pair matches,
                // compared with ordinal, case-sensitive Equals.
                match = false;
                XmlAttribute xml = element.GetAttributeNode(attribute[i]);
                //this element doesn't have this attribute and goto next element.
                if (xml == null)
                {
                    break;
                }
                match = xml.Value.Equals(attribute[i + 1]);
                //value is not match and goto next element.
                if (!match)
                {
                    break;
                }
            }
            if (match)
            {
                //it cost time, works on your own risk.
                return element;
            }

        }
        return null;
    }
    #endregion
    #region Save & Remove
    public void Save(string path)
    {
        this.mXml.Save(path);
    }

    public void Release()
    {
        // After Release the instance cannot be used, because mXml is null and any further call
        // throws.
        mHash.Remove(this.mName);
        this.mXml.RemoveAll();
        this.mXml = null;
        this.mName = string.Empty;
    }
    #endregion
    #region Static Method
    public static MyXml LoadFromPath(string name, string path)
    {
        // An existing instance is reused by name. The load result is ignored, so a failed load
        // returns the instance with whatever content it already held.
        MyXml x = mHash[name] as MyXml;
        if (x == null)
        {
            x = new MyXml(name);
        }
        x.LoadFromPath(path);
        return x;
    }

    public static MyXml LoadFromString(string name, string content)
    {
        MyXml x = mHash[name] as MyXml;
        if (x == null)
        {
            x = new MyXml(name);
        }
        x.LoadFromString(content);
        return x;
    }
    #endregion
}
