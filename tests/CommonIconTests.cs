/*
 * Tests Obrotro.Console.Common.IconConverter with icons built in memory: MakeIco draws a red
 * square that ConvertIcon.ToIco encodes. Those bytes are fed to extraction from .ico, .exe, NE
 * icon library and registry file types, to IconLibrary writing and reading, and to FormatIco's
 * optimising, splitting and format search. ImageManipulation's resizing and colour reduction are
 * checked on bitmaps. Files go in folders from MonoRun.NewFolder. Two tests compile small programs
 * with CSharpCodeProvider, and one of those is run through MonoRun.Run.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.CSharp;
using Obrotro.Console.Common.IconConverter;
using Xunit;

namespace Tests
{
    public class CommonIconTests
    {
        // A red square on a transparent ground, made into ICO data by the library.
        static byte[] MakeIco(int size)
        {
            using (var bitmap = new Bitmap(size, size))
            {
                using (var g = Graphics.FromImage(bitmap))
                    g.FillRectangle(Brushes.Red, size / 4, size / 4, size / 2, size / 2);
                return ConvertIcon.ToIco(bitmap, false);
            }
        }

        static IconFormatInfo Format(int size, short bpp) => new IconFormatInfo(new Size(size, size), bpp);

        static string Write(string name, byte[] data)
        {
            string path = Path.Combine(MonoRun.NewFolder(), name);
            File.WriteAllBytes(path, data);
            return path;
        }

        // A 16-bit NE icon library: MZ stub, NE header, a resource table (alignment shift 4) with one
        // RT_GROUP_ICON (at 176) naming the RT_ICON with id 1 (at 208), taken from a one-image ICO.
        static byte[] MakeIcl(byte[] ico)
        {
            // The group entry is the ICO's 6-byte header plus the first 12 bytes of its 16-byte
            // directory entry, with the 4-byte image offset replaced by the 2-byte resource id 1,
            // making 20 bytes. The image data starts at 22 = 6 + 16.
            byte[] group = ico.Take(18).Concat(new byte[] { 1, 0 }).ToArray(), image = ico.Skip(22).ToArray();
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            // The DOS header's e_lfanew, the int at offset 60 (2 + 58), points to the NE header at
            // 64.
            w.Write((ushort)0x5A4D); w.Write(new byte[58]); w.Write(64);
            // The NE signature sits at 64. The ushort at 64 + 36 = 100 gives the resource table's
            // offset from the NE header, 64, so the table starts at 128, which the 26 zero bytes
            // reach.
            w.Write((ushort)0x454E); w.Write(new byte[34]); w.Write((ushort)64); w.Write(new byte[26]);
            w.Write((ushort)4);
            // Each type entry has 8 bytes: a type id with the high bit marking an integer id, a
            // count of 1, and reserved bytes. Then comes a 12-byte resource entry: offset and
            // length in 16-byte units, flags, id 0x8001 for integer id 1, and 4 bytes of handle
            // and usage. The offsets 176 and 208 are multiples of 16, and a 20-byte group gives
            // (20 + 15) >> 4 = 2 units.
            foreach (var (type, offset, length) in new[] { (0x800E, 176, group.Length), (0x8003, 208, image.Length) })
            {
                w.Write((ushort)type); w.Write((ushort)1); w.Write(0);
                w.Write((ushort)(offset >> 4)); w.Write((ushort)((length + 15) >> 4)); w.Write((ushort)0); w.Write((ushort)0x8001); w.Write(0);
            }
            // A zero type id ends the type list at 170. Four zero bytes then reach 176, and 12
            // more after the 20-byte group reach 208.
            w.Write((ushort)0); w.Write(new byte[4]); w.Write(group); w.Write(new byte[12]); w.Write(image);
            return stream.ToArray();
        }

        /// <summary>
        /// An .ico file holds one icon, so it comes back byte for byte at index 0, and index 1
        /// throws ArgumentException.
        /// </summary>
        [Fact]
        public void IcoFileGivesItsIconAtIndexZeroOnly()
        {
            byte[] ico = MakeIco(48);
            string path = Write("a.ico", ico);
            Assert.Equal(ico, ExtractIcon.FromFile(path).Single());
            Assert.Throws<ArgumentException>(() => ExtractIcon.FromFile(path, 1));
        }

        [Fact]
        public void ExeGivesItsIcon()
        {
            byte[] ico = FormatIco.OptimizeIco(MakeIco(48));
            string icoPath = Write("a.ico", ico), exe = Path.ChangeExtension(icoPath, ".exe");
            // -win32icon makes the C# compiler embed the ICO in the executable, and extraction
            // must give back exactly these optimised bytes.
            var options = new CompilerParameters { GenerateExecutable = true, OutputAssembly = exe, CompilerOptions = "-win32icon:\"" + icoPath + "\"" };
            Assert.Empty(new CSharpCodeProvider().CompileAssemblyFromSource(options, "class P { static void Main() { } }").Errors);
            Assert.Equal(ico, ExtractIcon.FromFile(exe).Single());
        }

        [Fact]
        public void IclGivesItsIcons()
        {
            byte[] ico = MakeIco(16);
            // The library is passed as a bare stream, so FromStream has no file name or extension
            // to go by.
            Assert.Equal(ico, ExtractIcon.FromStream(new MemoryStream(MakeIcl(ico))).Single());
        }

        [Fact]
        public void IconLibraryWritesAndReadsIcons()
        {
            byte[][] icons = { MakeIco(16), MakeIco(32) };
            string path = Path.Combine(MonoRun.NewFolder(), "a.icons");
            IconLibrary.WriteIcons(path, icons);
            Assert.Equal(icons, IconLibrary.ReadIcons(path));
            // FromFile also reads the IconLibrary file, where index 1 picks the second, 32x32
            // icon.
            Assert.Equal(icons[1], ExtractIcon.FromFile(path, 1).Single());
            // One invalid ICO stops the whole write.
            var stream = new MemoryStream();
            Assert.Throws<ArgumentException>(() => IconLibrary.WriteIcons(stream, new[] { icons[0], new byte[6] }));
            // A length of 0 shows that not one byte reached the stream, not even for the valid
            // first icon.
            Assert.Equal(0, stream.Length);
        }

        [Fact]
        public void IconLibraryReplacesALargerFile()
        {
            byte[][] icons = { MakeIco(16) };
            string path = Write("a.icons", new byte[10000]);
            IconLibrary.WriteIcons(path, icons);
            var stream = new MemoryStream();
            IconLibrary.WriteIcons(stream, icons);
            // The written file must equal the output for a fresh stream, so none of the old 10000
            // bytes may remain past the new end.
            Assert.Equal(stream.ToArray(), File.ReadAllBytes(path));
        }

        [Fact]
        public void FileTypeGivesTheIconItsQuotedRegistryPathNames()
        {
            byte[] ico = MakeIco(16);
            string folder = MonoRun.NewFolder(), store = Path.Combine(folder, "registry"), exe = Path.Combine(folder, "t.exe");
            // Two ClassesRoot keys, each a folder holding values.xml: the default value of .zq
            // names the class Zq.File, whose DefaultIcon default value is the quoted ICO path with
            // index 0.
            foreach (var (key, value) in new[] { (".zq", "Zq.File"), ("zq.file/defaulticon", "\"" + Write("a.ico", ico) + "\",0") })
            {
                Directory.CreateDirectory(Path.Combine(store, "ClassesRoot", key));
                File.WriteAllText(Path.Combine(store, "ClassesRoot", key, "values.xml"), new XElement("values", new XElement("value", new XAttribute("name", ""), new XAttribute("type", "string"), value)).ToString());
            }
            var options = new CompilerParameters(new[] { typeof(ExtractIcon).Assembly.Location }) { GenerateExecutable = true, OutputAssembly = exe };
            Assert.False(new CSharpCodeProvider().CompileAssemblyFromSource(options, "class P { static void Main() { System.Console.Write(System.Convert.ToBase64String(Obrotro.Console.Common.IconConverter.ExtractIcon.FromFileType(\".zq\")[0])); } }").Errors.HasErrors);
            // The compiled program runs with MONO_REGISTRY_PATH aimed at the registry folder and
            // MONO_PATH at the test directory, so it can load the library. The icon it writes as
            // Base64 is compared with the ICO written above.
            var env = new Dictionary<string, string> { ["MONO_REGISTRY_PATH"] = store, ["MONO_PATH"] = AppDomain.CurrentDomain.BaseDirectory };
            Assert.Equal(Convert.ToBase64String(ico), MonoRun.Run(exe, folder, env));
        }

        [Fact]
        public void OptimizeAddsA32x32VgaImageOnce()
        {
            byte[] ico = FormatIco.OptimizeIco(MakeIco(48));
            // Optimising the 48x48 32bpp ICO puts a 32x32 4bpp image ahead of it.
            Assert.Equal(new[] { Format(32, 4), Format(48, 32) }, FormatIco.GetIconFormatInfo(ico));
            using (var icon = new Icon(new MemoryStream(ico), 32, 32))
            using (var bitmap = icon.ToBitmap())
            {
                // The square spans pixels 8 to 23, so (16,16) must stay red and (2,2) transparent
                // in the reduced 32x32 image.
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(16, 16).ToArgb());
                Assert.Equal(0, bitmap.GetPixel(2, 2).A);
            }
            // The 32x32 4bpp image is kept as it is, and a 32x32 image under 8bpp is not added twice.
            Assert.Equal(ico, FormatIco.OptimizeIco(ico));
        }

        [Fact]
        public void SplitGivesOneIcoPerImage()
        {
            var parts = FormatIco.SplitIcoByFormat(FormatIco.OptimizeIco(MakeIco(48)));
            Assert.Equal(new[] { Format(32, 4), Format(48, 32) }, parts.Select(part => FormatIco.GetIconFormatInfo(part).Single()));
            // The second part equals a fresh MakeIco(48), so splitting gives back the original
            // single-image ICO unchanged.
            Assert.Equal(MakeIco(48), parts[1]);
        }

        [Fact]
        public void FindFormatFollowsTheMode()
        {
            byte[] ico = FormatIco.OptimizeIco(MakeIco(48));
            IconFormatInfo Find(int size, short bpp, ConversionMode mode) => FormatIco.FindFormat(ico, new Size(size, size), bpp, mode);
            // The ICO holds 32x32 4bpp and 48x48 32bpp. Exact needs both size and depth to match.
            // SameResolutionLowerColorDepth takes an image of the asked size at or under the asked
            // depth, so 48 at 8bpp finds none. ExplorerMode (48 at 8bpp) and Closest (44 at 4bpp)
            // both answer 48x48 32bpp. Resize answers 32x32 4bpp for 64 at 4bpp.
            Assert.Equal(Format(48, 32), Find(48, 32, ConversionMode.Exact));
            Assert.Null(Find(32, 32, ConversionMode.Exact));
            Assert.Equal(Format(32, 4), Find(32, 32, ConversionMode.SameResolutionLowerColorDepth));
            Assert.Null(Find(48, 8, ConversionMode.SameResolutionLowerColorDepth));
            Assert.Equal(Format(48, 32), Find(48, 8, ConversionMode.ExplorerMode));
            Assert.Equal(Format(48, 32), Find(44, 4, ConversionMode.Closest));
            Assert.Equal(Format(32, 4), Find(64, 4, ConversionMode.Resize));
            // A size of 257 and a depth of 2 bpp throw ArgumentException, whatever the mode.
            Assert.Throws<ArgumentException>(() => Find(257, 32, ConversionMode.Exact));
            Assert.Throws<ArgumentException>(() => Find(32, 2, ConversionMode.Exact));
        }

        [Fact]
        public void ResizeKeepsTheAspectAtTheBottom()
        {
            var source = new Bitmap(100, 50);
            using (var g = Graphics.FromImage(source))
                g.Clear(Color.Blue);
            // Fitting 100x50 into 32x32 at the same 2:1 aspect gives a 32x16 picture, which must
            // fill the lower half: (16,8) is transparent and (16,24) blue.
            var image = (Bitmap)ImageManipulation.ResizeImage(source, new Size(32, 32), false);
            Assert.Equal(new Size(32, 32), image.Size);
            Assert.Equal(0, image.GetPixel(16, 8).A);
            Assert.Equal(Color.Blue.ToArgb(), image.GetPixel(16, 24).ToArgb());
        }

        [Fact]
        public void ColorDepthLimitsTheColors()
        {
            Bitmap Gradient()
            {
                var bitmap = new Bitmap(32, 32);
                for (int y = 0; y < 32; y++)
                    for (int x = 0; x < 32; x++)
                        bitmap.SetPixel(x, y, Color.FromArgb(x * 8, y * 8, 128));
                return bitmap;
            }
            // Counts the distinct ARGB values over all 1024 pixels of a 32x32 bitmap.
            int Colors(Image image) => Enumerable.Range(0, 1024).Select(i => ((Bitmap)image).GetPixel(i % 32, i / 32).ToArgb()).Distinct().Count();
            // The gradient has 1024 distinct colours, with red and green stepping by 8 and blue
            // fixed at 128. At 4 bits at most 16 remain, and at 1 bit exactly 2.
            Assert.InRange(Colors(ImageManipulation.ChangeColorDepth(Gradient(), 4)), 2, 16);
            Assert.Equal(2, Colors(ImageManipulation.ChangeColorDepth(Gradient(), 1)));
            // An image with no opaque pixel stays transparent.
            Assert.Equal(0, ((Bitmap)ImageManipulation.ChangeColorDepth(new Bitmap(8, 8), 4)).GetPixel(4, 4).ToArgb());
        }
    }
}
