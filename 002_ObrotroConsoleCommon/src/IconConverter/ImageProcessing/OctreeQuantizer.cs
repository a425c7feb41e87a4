using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.Console.Common.IconConverter.ImageProcessing
{
    /// <summary>
    /// A quantizer that uses an Octree algorithm to compute a set of optimal colors.
    /// </summary>
    internal static class OctreeQuantizer
    {
        /// <summary>
        /// This node class is a node which will be put onto a node tree, which will allow
        /// us to neatly find the color average for the node, and select the right color
        /// value.
        /// </summary>
        private class Node
        {
            #region Fields

            /// <summary>
            /// These are running sums, not averages, so merging children in Reduce weights each
            /// color by its pixel count. Sums stay within int while a node holds fewer than about
            /// 8.4 million pixels (255 × 8,421,504 ≈ Int32.MaxValue).
            /// </summary>
            private int _numPixels;
            private int _r;
            private int _g;
            private int _b;

            #endregion Fields

            #region Constructor and Factory Method

            /// <summary>
            /// Constructs a new instance of the class.
            /// </summary>
            private Node()
            {
                // There is one slot per combination of the current R, G and B bits; see AddColor.
                Child = new Node[8]; // Initialize all child nodes.
            }

            /// <summary>
            /// Creates a new node and attaches it to the reducable nodes below it (if it is not a leaf).
            /// </summary>
            /// <param name="level">The current level in the tree.</param>
            /// <param name="bpp">The optimal bits per pixel = the height of the tree.</param>
            /// <param name="reducibleNodes">The nodes that we can reduce should we need more leaf nodes.</param>
            /// <returns>The new node.</returns>
            public static Node Create(int level, int bpp, Node[] reducibleNodes)
            {
                // Leaves sit exactly at depth bpp. Only interior nodes go on the reducible lists,
                // so only levels 0 to bpp - 1 are used there.
                var node = new Node { IsLeaf = level == bpp };
                if (node.IsLeaf)
                    return node;

                // If we're not a leaf, stick us in the reducible slot.
                node.Next = reducibleNodes[level];
                // reducibleNodes[level] is the head of a singly linked list through Next, so the
                // newest node at a level is reduced first.
                reducibleNodes[level] = node;

                return node;
            }

            #endregion Constructor and Factory Method

            #region Properties

            /// <summary>
            /// Gets a value indicating whether or not this node is a lead node.
            /// </summary>
            public bool IsLeaf
            {
                get;
                private set;
            }

            /// <summary>
            /// Gets the number of leaf nodes under this node (including itself).
            /// </summary>
            /// <returns>The number of leaf nodes under this node.</returns>
            public int GetLeafCount()
            {
                if (IsLeaf)
                    return 1;

                var count = 0;
                foreach (var node in Child)
                {
                    if (node != null)
                    {
                        count += node.GetLeafCount();
                    }
                }

                return count;
            }

            /// <summary>
            /// Adds a pixel's color values to this node.
            /// </summary>
            /// <param name="c">The color of a pixel to add.</param>
            public void AddPixel(Color c)
            {
                _numPixels++;
                _r += c.R;
                _g += c.G;
                _b += c.B;
            }

            /// <summary>
            /// Reduces all child nodes into this node.
            /// </summary>
            public void Reduce()
            {
                // ReduceTree empties deeper levels first, so every child here is already a leaf
                // whose sums cover its whole subtree.
                for (var i = 0; i < 8; i++)
                {
                    if (Child[i] != null)
                    {
                        _r += Child[i]._r;
                        _g += Child[i]._g;
                        _b += Child[i]._b;
                        _numPixels += Child[i]._numPixels;
                        Child[i] = null;
                    }
                }

                // Later pixels routed here stop at this node and add to the merged sums.
                IsLeaf = true;
            }

            /// <summary>
            /// Gets the next reducible node on this level.
            /// </summary>
            public Node Next
            {
                get;
                private set;
            }

            /// <summary>
            /// Gets the child nodes
            /// </summary>
            public Node[] Child
            {
                get;
                private set;
            }

            /// <summary>
            /// Gets the red color component's final value (averaged from all added pixels).
            /// </summary>
            public int R => _numPixels == 0 ? 0 : _r / _numPixels;

            /// <summary>
            /// Gets the green color component's final value (averaged from all added pixels).
            /// </summary>
            public int G => _numPixels == 0 ? 0 : _g / _numPixels;

            /// <summary>
            /// Gets the blue color component's final value (averaged from all added pixels).
            /// </summary>
            public int B => _numPixels == 0 ? 0 : _b / _numPixels;

            #endregion Properties
        }

        /// <summary>
        /// Given a colored image, finds an optimal palette for the given BPP.
        /// </summary>
        /// <param name="image">The image to quantize.</param>
        /// <param name="bpp">The desired BPP.</param>
        /// <returns>An array of optimal colors.</returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Object is returned to caller.")]
        public static Color[] FindOptimalPalette(Image image, short bpp)
        {
            if (!(image is Bitmap bmp))
            {
                bmp = new Bitmap(image);
                image.Dispose();
            }

            Node octree = null;
            // Nine slots cover levels 0 through 8. Because AddColor uses shift = 7 - level, bpp
            // must not exceed 8.
            var reducibleNodes = new Node[9];

            // LockBits converts to 32bpp ARGB whatever the bitmap's format, so each pixel is 4
            // bytes.
            var bmpData = bmp.LockBits(new Rectangle(Point.Empty, bmp.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            try
            {
                for (var y = 0; y < bmp.Height; y++)
                {
                    for (var x = 0; x < bmp.Width; x++)
                    {
                        var offset = y * bmpData.Stride + x * 4;
                        var color = System.Runtime.InteropServices.Marshal.ReadInt32(bmpData.Scan0, offset);

                        var c = Color.FromArgb(color);

                        // Fully transparent pixels take no part in the palette.
                        if (c.A == 0)
                            continue;

                        // Add the color to the Octree
                        AddColor(ref octree, c, bpp, 0, reducibleNodes);

                        // Reduce the node count if we're past the limit
                        while (octree.GetLeafCount() > 1 << bpp) ReduceTree(bpp, reducibleNodes);
                    }
                }
            }
            finally
            {
                bmp.UnlockBits(bmpData);
                // The copy made here is disposed too.
                if (bmp != image)
                    bmp.Dispose();
            }

            // Slots past the last leaf keep default(Color), whose R, G and B are 0.
            var optimalPalette = new Color[1 << bpp];
            var idx = 0;

            // An image with no opaque pixel leaves no tree, and the palette stays empty.
            if (octree != null)
                FillPalette(octree, optimalPalette, ref idx);

            return optimalPalette;
        }

        /// <summary>
        /// Adds the given color to the node tree and increments the bounds, as appropriate in each node.
        /// </summary>
        /// <param name="node">The node to process.</param>
        /// <param name="c">The color to add.</param>
        /// <param name="bpp">The optimal bits per pixel.</param>
        /// <param name="level">The zero-based level of the current node.</param>
        /// <param name="reducibleNodes">An array of nodes which we can reduce further, should we need to as we process pixels.</param>
        private static void AddColor(ref Node node, Color c, short bpp, int level, Node[] reducibleNodes)
        {
            // 'level' is which node layer we're at in the stack.
            // We're at level 'level', and we're going to create children for level 'level' + 1
            // create a new node if there isn't one already.
            if (node == null)
                node = Node.Create(level, bpp, reducibleNodes);

            if (node.IsLeaf)
            {
                node.AddPixel(c);
                return;
            }

            var shift = 7 - level;
            var mask = 1 << shift; // isolate the bit we want

            // Bit (7 - level) of R, G and B forms a 3-bit index. At level 0, color (200, 100, 150)
            // has R bit 1, G bit 0 and B bit 1, giving index 5.
            var index = ((c.R & mask) >> shift << 2) | ((c.G & mask) >> shift << 1) | ((c.B & mask) >> shift);

            AddColor(ref node.Child[index], c, bpp, level + 1, reducibleNodes);
        }

        /// <summary>
        /// This method takes a single reducible node and turns it into a leaf node.
        /// </summary>
        /// <param name="bpp">The desired BPP.</param>
        /// <param name="reducibleNodes">An array of nodes which can be reduced.</param>
        private static void ReduceTree(int bpp, Node[] reducibleNodes)
        {
            // find the first non-null element from the end
            var ndx = bpp - 1;
            // The search starts at bpp - 1, the deepest level that can hold interior nodes, so the
            // finest splits merge first. It stops at 0, where the root is the only interior node.
            while (ndx > 0 && reducibleNodes[ndx] == null)
            {
                ndx--;
            }

            var curr = reducibleNodes[ndx];

            // The node is unlinked before reducing, because once it is a leaf it must not be
            // picked again.
            reducibleNodes[ndx] = curr.Next;
            curr.Reduce();
        }

        private static void FillPalette(Node node, Color[] palette, ref int index)
        {
            if (node.IsLeaf)
            {
                palette[index] = Color.FromArgb(node.R, node.G, node.B);
                ++index;
            }
            else
            {
                // Children are visited in index order, which fixes the palette order.
                for (var i = 0; i < 8; i++)
                    if (node.Child[i] != null)
                        FillPalette(node.Child[i], palette, ref index);
            }
        }
    }
}
