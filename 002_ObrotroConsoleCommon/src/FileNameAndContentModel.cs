/*
 * Model pairing a file name with its content, both held in the PropertyBag inherited from
 * ModelBase rather than in fields.
 */
using System;

namespace Obrotro.Console.Common
{
    public class FileNameAndContentModel : ModelBase, ICloneable 
    {
        public FileNameAndContentModel(string fileName, string content)
        {
            FileName = fileName;
            Content = content;
        }

        public string FileName
        {
            get
            {
                return PropertyBag.GetAuto<string>();
            }
            set
            {
                PropertyBag.SetAuto(value);
            }
        }

        public string Content
        {
            get
            {
                return PropertyBag.GetAuto<string>();
            }
            set
            {
                PropertyBag.SetAuto(value);
            }
        }

        public object Clone()
        {
            // The copy is produced entirely by CloneObjectWithPropertyBag from the base class.
            return CloneObjectWithPropertyBag();
        }
    }
}
