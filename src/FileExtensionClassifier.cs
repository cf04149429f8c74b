/*
 * Maps a file extension to the name of an icon image. A static constructor fills two tables once:
 * extensions to a file category, and categories to image file names. Each instance lowercases its
 * extension on construction. GetImageName looks it up in both tables and prefixes the result with
 * a fixed name prefix. Unknown extensions fall back to the Untitled image.
 */
using System;
using System.Collections.Generic;

namespace AgentOutlookAddIn
{
    public class FileExtensionClassifier
    {
        /// <summary>
        /// Put before every returned image name, both for matches and for the fallback. Because it
        /// is public and not readonly, a change affects every later result.
        /// </summary>
        static public string DomainBeltazaFileName = "com_beltaza_outlook_";

        /// <summary>
        /// No extension maps to Untitled; it exists only as the fallback key in typeToImg.
        /// </summary>
        private enum FileTypes { Image, Word, Excel, PowerPoint, Visio, Project, Outlook, Html, Package, Audio, System, Video, Sql, Xml, Vdisk, Pdf, Untitled };

        /// <summary>
        /// Keys are lowercase with no leading dot, so "pdf" matches but ".pdf" does not and gets
        /// the fallback image.
        /// </summary>
        static private Dictionary<string, FileTypes> extToType = new Dictionary<string, FileTypes>();
        
        /// <summary>
        /// Every FileTypes value has an entry here, so the inner TryGetValue in GetImageName
        /// succeeds whenever the outer one does.
        /// </summary>
        static private Dictionary<FileTypes, string> typeToImg = new Dictionary<FileTypes, string>();

        /// <summary>
        /// Runs once before the class is first used. Dictionary.Add throws on a duplicate key, so
        /// listing an extension twice would make the type initializer fail, and every later use of
        /// the class would then throw TypeInitializationException.
        /// </summary>
        static FileExtensionClassifier()
        {
            // Many extensions share one category, and the category, not the extension, selects the
            // image.
            extToType.Add("png", FileTypes.Image);
            extToType.Add("jpg", FileTypes.Image);
            extToType.Add("gif", FileTypes.Image);
            extToType.Add("bmp", FileTypes.Image);
            extToType.Add("tif", FileTypes.Image);
            extToType.Add("ico", FileTypes.Image);
            extToType.Add("jp2", FileTypes.Image);
            extToType.Add("jpeg", FileTypes.Image);
            extToType.Add("jpe", FileTypes.Image);
            extToType.Add("pcx", FileTypes.Image);
            extToType.Add("tga", FileTypes.Image);
            extToType.Add("tiff", FileTypes.Image);
            extToType.Add("wmf", FileTypes.Image);

            extToType.Add("doc", FileTypes.Word);
            extToType.Add("docx", FileTypes.Word);
            extToType.Add("wri", FileTypes.Word);
            extToType.Add("rtf", FileTypes.Word);
            extToType.Add("dot", FileTypes.Word);
            extToType.Add("dotx", FileTypes.Word);
            extToType.Add("dotm", FileTypes.Word);
            extToType.Add("docm", FileTypes.Word);

            extToType.Add("xla", FileTypes.Excel);
            extToType.Add("xls", FileTypes.Excel);
            extToType.Add("xlsx", FileTypes.Excel);
            extToType.Add("xlt", FileTypes.Excel);
            extToType.Add("xlm", FileTypes.Excel);
            extToType.Add("xlw", FileTypes.Excel);
            extToType.Add("xlsb", FileTypes.Excel);
            extToType.Add("xlam", FileTypes.Excel);
            extToType.Add("ods", FileTypes.Excel);

            extToType.Add("ppt", FileTypes.PowerPoint);
            extToType.Add("pptx", FileTypes.PowerPoint);
            extToType.Add("pps", FileTypes.PowerPoint);
            extToType.Add("pot", FileTypes.PowerPoint);
            extToType.Add("pptm", FileTypes.PowerPoint);
            extToType.Add("potx", FileTypes.PowerPoint);
            extToType.Add("potm", FileTypes.PowerPoint);
            extToType.Add("ppam", FileTypes.PowerPoint);
            extToType.Add("ppsx", FileTypes.PowerPoint);
            extToType.Add("ppsm", FileTypes.PowerPoint);

            extToType.Add("visio", FileTypes.Visio);
            extToType.Add("mpp", FileTypes.Project);

            extToType.Add("pst", FileTypes.Outlook);
            extToType.Add("ost", FileTypes.Outlook);
            extToType.Add("eml", FileTypes.Outlook);

            extToType.Add("html", FileTypes.Html);
            extToType.Add("xhtml", FileTypes.Html);
            extToType.Add("htm", FileTypes.Html);

            extToType.Add("zip", FileTypes.Package);
            extToType.Add("rar", FileTypes.Package);
            extToType.Add("sit", FileTypes.Package);
            extToType.Add("tar", FileTypes.Package);
            extToType.Add("tgz", FileTypes.Package);
            extToType.Add("7z", FileTypes.Package);
            extToType.Add("dmg", FileTypes.Package);
            extToType.Add("gz", FileTypes.Package);

            extToType.Add("mp3", FileTypes.Audio);
            extToType.Add("m4a", FileTypes.Audio);
            extToType.Add("wma", FileTypes.Audio);
            extToType.Add("wav", FileTypes.Audio);

            extToType.Add("exe", FileTypes.System);
            extToType.Add("dll", FileTypes.System);
            extToType.Add("cab", FileTypes.System);
            extToType.Add("ocx", FileTypes.System);
            extToType.Add("msi", FileTypes.System);
            extToType.Add("xpi", FileTypes.System);
            extToType.Add("com", FileTypes.System);

            extToType.Add("mpg", FileTypes.Video);
            extToType.Add("mpeg", FileTypes.Video);
            extToType.Add("avi", FileTypes.Video);
            extToType.Add("mov", FileTypes.Video);
            extToType.Add("asf", FileTypes.Video);
            extToType.Add("wmv", FileTypes.Video);
            extToType.Add("ram", FileTypes.Video);
            extToType.Add("rm", FileTypes.Video);
            extToType.Add("flv", FileTypes.Video);
            extToType.Add("mp4", FileTypes.Video);
            extToType.Add("mkv", FileTypes.Video);
            extToType.Add("mts", FileTypes.Video);

            extToType.Add("sql", FileTypes.Sql);
            extToType.Add("xml", FileTypes.Xml);
            extToType.Add("vmdk", FileTypes.Vdisk);
            extToType.Add("vhd", FileTypes.Vdisk);
            extToType.Add("pdf", FileTypes.Pdf);
    
            typeToImg.Add(FileTypes.Image, "photograph.png");
            typeToImg.Add(FileTypes.Word, "word.png");
            typeToImg.Add(FileTypes.Excel, "excel.png");
            typeToImg.Add(FileTypes.PowerPoint, "ppt.png");
            typeToImg.Add(FileTypes.Visio, "visio.png");
            typeToImg.Add(FileTypes.Outlook, "outlook.png");
            typeToImg.Add(FileTypes.Html, "webpage.png");
            typeToImg.Add(FileTypes.Package, "package.png");
            typeToImg.Add(FileTypes.Audio, "music.png");
            typeToImg.Add(FileTypes.System, "windowcommandprompt.png");
            typeToImg.Add(FileTypes.Project, "project.png");
            typeToImg.Add(FileTypes.Video, "video.png");
            typeToImg.Add(FileTypes.Sql, "sql.png");
            typeToImg.Add(FileTypes.Xml, "xml.png");
            typeToImg.Add(FileTypes.Vdisk, "vdisk.png");
            typeToImg.Add(FileTypes.Pdf, "pdf.png");
            typeToImg.Add(FileTypes.Untitled, "document.png");

        }

        /// <summary>
        /// Setting this directly skips the constructor's lowercasing, so "DOCX" set here finds no
        /// entry and gets the fallback image.
        /// </summary>
        public string Extension
        {
            get;
            set;
        }

        public FileExtensionClassifier(string _extension)
        {
            // Lowercasing makes lookups case-insensitive, so "PDF" finds "pdf". A null argument
            // throws here.
            Extension = _extension.ToLower();
        }

        public string GetImageName()
        {
            FileTypes fileType;
            string imageName;
            // For "xlsx" the first lookup gives Excel and the second gives "excel.png", so the
            // result is the prefix plus "excel.png". For "abc" both steps are skipped and the
            // prefix plus "document.png" is returned.
            if (extToType.TryGetValue(Extension, out fileType) == true)
            {
                if ( typeToImg.TryGetValue(fileType, out imageName) == true)
                {
                    return DomainBeltazaFileName + imageName;
                }
            }
            // Reached for any extension missing from extToType, including ones given with a
            // leading dot.
            return DomainBeltazaFileName + typeToImg[FileTypes.Untitled];
                       
        }

    }
}
