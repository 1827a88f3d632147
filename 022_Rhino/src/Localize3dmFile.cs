/*
 * Produces a translated copy of a Rhino .3dm model by reading the English file, renaming its table
 * entries, text objects and notes from an XML translation file, and writing the result into an
 * output directory. Execute checks the inputs, picks the output name and skips the work when the
 * output is newer than both inputs. It then calls Localize3dmList once per model table, passing an
 * XPath template that finds the XML element by English name. All changes are made to the in-memory
 * File3dm, which is written once at the end. If the Rhino native library cannot be loaded, the
 * English file is copied unchanged instead.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;

using Rhino;
using Rhino.Commands;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.DocObjects;
using System.Collections;

class Localize3dmFile
{
  /// <summary>
  /// The version of serialized file to write.
  /// </summary>
  public int Write3dmVersion { get; set; } = 7;

  /// <summary>
  /// The English Rhino .3dm file
  /// </summary>
  public string English3dmFile { get; set; }

  /// <summary>
  /// The XML file that contains the non-English strings
  /// </summary>
  public string XmlFile { get; set; }

  /// <summary>
  /// Where to write the localized .3dm file
  /// </summary>
  public string OutputDirectory { get; set; }

  /// <summary>
  /// Display warning messages or not
  /// </summary>
  public bool SuppressWarnings { get; set; }

  /// <summary>
  /// Not localizable. Deletes all hatches on merge.
  /// </summary>
  public bool DeleteHatchPatterns { get; set; }

  /// <summary>
  /// Not localizable. Deletes all linetypes on merge.
  /// </summary>
  public bool DeleteLinetypes { get; set; }

  /// <summary>
  /// Returns false only when the English model is missing or File3dm.Read gives null. A missing or
  /// unparsable XML file returns true without writing anything, so callers see it as nothing to do.
  /// </summary>
  public bool Execute()
  {
    XmlDocument doc = new XmlDocument();
    if (!System.IO.File.Exists(XmlFile))
    {
      if (!SuppressWarnings)
        System.Diagnostics.Debug.WriteLine(string.Format("File not found {0}", XmlFile));
      return true;
    }
    if (!System.IO.File.Exists(English3dmFile))
    {
      if (!SuppressWarnings)
        System.Diagnostics.Debug.WriteLine(string.Format("File not found {0}", English3dmFile));
      return false;
    }

    try
    {
      doc.Load(XmlFile);
    }
    catch( Exception )
    {
      if( !SuppressWarnings )
        System.Diagnostics.Debug.WriteLine(string.Format("File is not an XML file: {0}", XmlFile));
      return true;
    }

    XmlNode fileNameNode = doc.SelectSingleNode("//Filename");
    string localized3dmFileName = "";
    // With no Filename element, or one without a Localized attribute, the output keeps the English
    // file name.
    if (fileNameNode == null || fileNameNode.Attributes["Localized"]==null)
    {
      localized3dmFileName = System.IO.Path.GetFileName(English3dmFile);
      if( !SuppressWarnings )
        { System.Diagnostics.Debug.WriteLine(string.Format("Warning! Using English filename {0}. Use localization tool to create one.", localized3dmFileName)) ; }
    }
    else{
      localized3dmFileName = fileNameNode.Attributes["Localized"].Value;
    }
    // Example: OutputDirectory "out" and Localized "Modell.3dm" give "out/Modell.3dm".
    localized3dmFileName = System.IO.Path.Combine(OutputDirectory, localized3dmFileName);

    if (System.IO.File.Exists(localized3dmFileName))
    {
      DateTime localized3dmLastWrite = System.IO.File.GetLastWriteTime(localized3dmFileName);
      DateTime English3dmLastWrite = System.IO.File.GetLastWriteTime(English3dmFile);
      DateTime localizedXmlLastWrite = System.IO.File.GetLastWriteTime(XmlFile);
      // Both comparisons are strict, so an output whose time equals either input's time is
      // rebuilt.
      if (localized3dmLastWrite > English3dmLastWrite && localized3dmLastWrite > localizedXmlLastWrite)
        return true;
    }

    try
    {
      using (File3dm english3dmFile = File3dm.Read(English3dmFile))
      {
        if (english3dmFile == null)
        {
          return false;
        }

        // The tables are translated before the optional deletions below run. Deleted linetypes and
        // hatch patterns are still looked up first and can still log warnings.
        Localize3dmList(english3dmFile.AllLayers, doc, "//RhinoModel/Layers/Layer[@English='{0}']", localized3dmFileName);
        Localize3dmList(english3dmFile.AllDimStyles, doc, "//RhinoModel/DimStyles/DimStyle[@English='{0}']", localized3dmFileName);
        Localize3dmList(english3dmFile.AllLinetypes, doc, "//RhinoModel/Linetypes/Linetype[@English='{0}']", localized3dmFileName);
        Localize3dmList(english3dmFile.AllHatchPatterns, doc, "//RhinoModel/HatchPatterns/HatchPattern[@English='{0}']", localized3dmFileName);
        Localize3dmList(english3dmFile.AllMaterials, doc, "//RhinoModel/Materials/Material[@English='{0}']", localized3dmFileName);
        Localize3dmList(english3dmFile.Views, doc, "//RhinoModel/Viewports/Viewport[@English='{0}']", localized3dmFileName);
        Localize3dmList(english3dmFile.NamedViews, doc, "//RhinoModel/NamedViews/NamedView[@English='{0}']", localized3dmFileName);
        Localize3dmList(english3dmFile.Objects, doc, "//RhinoModel/Objects/Object[@English='{0}']", localized3dmFileName);

        if (DeleteLinetypes)
          english3dmFile.AllLinetypes.Clear();
        if (DeleteHatchPatterns)
          english3dmFile.AllHatchPatterns.Clear();
        // Plug-in data is always dropped, and SaveUserData is false when writing, so the output
        // carries neither.
        english3dmFile.PlugInData.Clear();

        // The notes are replaced only when the English model has notes. The whole text of the
        // Notes element becomes the new notes.
        if (!string.IsNullOrEmpty(english3dmFile.Notes.Notes))
        {
          XmlElement el = (XmlElement)doc.SelectSingleNode("//RhinoModel/Notes");
          if (el != null)
            english3dmFile.Notes.Notes = el.InnerText;
          else
          {
            if( !SuppressWarnings )
              System.Diagnostics.Debug.WriteLine(string.Format("Unable to find file notes translation in {0}", localized3dmFileName));
          }
        }
        // The directory is created only now, after reading succeeded. CreateDirectory does nothing
        // if it already exists.
        Directory.CreateDirectory(OutputDirectory);

        File3dmWriteOptions options = new File3dmWriteOptions();
        options.Version = Write3dmVersion;
        options.SaveUserData = false;
        english3dmFile.Write(localized3dmFileName, options);
        return true;
      }
    }
    catch (System.BadImageFormatException)
    {
      // A load failure of the native Rhino library ends here. The English file is copied over any
      // existing output and true is returned, so the output holds untranslated content.
      Directory.CreateDirectory(OutputDirectory);
      // 32 bit host cannot write Rhino 5/6 files
      System.IO.File.Copy(English3dmFile, localized3dmFileName, true);
      return true;
    }
    catch(System.DllNotFoundException)
    {
      Directory.CreateDirectory(OutputDirectory);
      // missing Rhino 7 SDK during build
      System.IO.File.Copy(English3dmFile, localized3dmFileName, true);
      return true;
    }
  }

  /// <summary>
  /// Items are dynamic, so any table whose entries expose Name works. For each item, Name is
  /// replaced from the matching element's Localized attribute.
  /// </summary>
  void Localize3dmList(IEnumerable list, XmlDocument doc, string xpath, string localized3dmFileName)
  {
    foreach (dynamic item in list)
    {
      if (!string.IsNullOrEmpty(item.Name))
      {
        // An apostrophe in the name would end the single-quoted xpath literal early, so it is
        // swapped for &apos; before being put into the query.
        string englishName = item.Name.Replace("'", "&apos;");
        string itemXpath = string.Format(xpath, englishName);
        XmlElement el = (XmlElement)doc.SelectSingleNode(itemXpath);
        if (el != null)
        {
          // An element without a Localized attribute gives an empty string, and that becomes the
          // new name.
          string localizedName = el.GetAttribute("Localized");
          item.Name = localizedName;
        } else
        {
          string item_type = item.GetType().Name;
          if (!SuppressWarnings)
          {
            string message = item_type + " " + item.Name + " not translated in file " + localized3dmFileName;
            System.Diagnostics.Debug.WriteLine(message);
          }
        }
      }
      // Table entries with no Geometry member make the runtime binder throw, and the empty catch
      // skips them. Only objects whose geometry type is exactly TextEntity, not a subclass, get
      // their text replaced.
      try
      {
        if (item.Geometry.GetType() == typeof(TextEntity))
        {
          var id = item.Id.ToString();
          var temp = String.Format(xpath, id);
          // Text is matched by object Id instead of name. For example,
          // "//RhinoModel/Objects/Object[@English='{0}']" becomes
          // "//RhinoModel/Objects/Object[@ID='<id>']" with the Guid in its default hyphenated
          // form.
          temp = temp.Replace("@English=", "@ID=");
          XmlElement el = (XmlElement)doc.SelectSingleNode(temp);
          if (el != null)
          {
            // The translated text comes from the first child of the Object element, not from the
            // element itself.
            string localizedName = ((XmlElement)el.FirstChild).GetAttribute("Localized");
            item.Geometry.PlainText = localizedName;
          }
        }
      }
      catch (System.Exception)
      {
      }
    }
  }
}
