using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Ragtime;

public static partial class Utils
  {
  private static readonly char[] _InvalidFileNameChars = Path.GetInvalidFileNameChars()
    .Concat(new[] { '<', '>', ':', '"', '/', '\\', '|', '?', '*' })
    .Distinct()
    .ToArray();

  /// <summary>
  /// Makes a file name of any text: characters no file system takes become '_', control
  /// characters are dropped, runs of blanks become one, and trailing dots and blanks go (Windows
  /// refuses them). With replaceSpaces the blanks become '_' as well. Null or blank text gives "_".
  /// </summary>
  public static string NormalizeFileName(string name, bool replaceSpaces = true)
    {
    if(string.IsNullOrWhiteSpace(name))
      return "_";

    var result = new StringBuilder(name.Length);
    var lastWasSpace = false;
    foreach(var c in name.Trim())
      {
      if(char.IsWhiteSpace(c))
        {
        if(!lastWasSpace)
          result.Append(replaceSpaces ? '_' : ' ');
        lastWasSpace = true;
        continue;
        }
      lastWasSpace = false;
      if(char.IsControl(c))
        continue;
      result.Append(_InvalidFileNameChars.Contains(c) ? '_' : c);
      }

    var text = result.ToString().TrimEnd('.', ' ');
    return text.Length == 0 ? "_" : text;
    }

  /// <summary>
  /// A file name for a document with the given title and extension (".pdf" or "pdf"). Names longer
  /// than 200 characters are cut before the extension.
  /// </summary>
  public static string GetFileName(string title, string extension)
    {
    var name = NormalizeFileName(title, false);
    if(name.Length > 200)
      name = name.Substring(0, 200).TrimEnd('.', ' ');
    if(string.IsNullOrEmpty(extension))
      return name;
    return extension.StartsWith(".") ? name + extension : name + "." + extension;
    }

  /// <summary>
  /// Deletes what the directory holds and, unless contentOnly, the directory itself. Read-only
  /// files are deleted too. A missing directory is no error. With ignoreErrors any failure is
  /// swallowed (for clean-up in finally blocks), else it is thrown.
  /// </summary>
  public static void DeleteDirectory(string path, bool contentOnly = true, bool ignoreErrors = false)
    {
    try
      {
      var directory = new DirectoryInfo(path);
      if(!directory.Exists)
        return;

      foreach(var file in directory.EnumerateFiles("*", SearchOption.AllDirectories))
        {
        if(file.IsReadOnly)
          file.IsReadOnly = false;
        }

      if(contentOnly)
        {
        foreach(var file in directory.EnumerateFiles())
          file.Delete();
        foreach(var subdirectory in directory.EnumerateDirectories())
          subdirectory.Delete(true);
        }
      else
        directory.Delete(true);
      }
    catch(Exception) when(ignoreErrors)
      {
      }
    }

  /// <summary>
  /// The last write time of the file (UTC ticks); 0 when the file does not exist.
  /// </summary>
  public static long GetFileDate(string filePath)
    {
    return GetFileDate(new FileInfo(filePath));
    }

  public static long GetFileDate(FileInfo file)
    {
    file.Refresh();
    return file.Exists ? file.LastWriteTimeUtc.Ticks : 0;
    }

  /// <summary>
  /// The element as UTF-8 XML bytes (no byte-order mark, no indentation); XElement.Load reads
  /// them back.
  /// </summary>
  public static byte[] SaveToBytes(XElement source)
    {
    using(var stream = new MemoryStream())
      {
      using(var writer = System.Xml.XmlWriter.Create(stream, new System.Xml.XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
        source.Save(writer);
      return stream.ToArray();
      }
    }
  }
