/*
 * Holds an icon file as a directory record plus one image record per entry, reading and writing
 * them through the ICONDIR and ICONIMAGE Populate/Save methods. Open reads the directory, then
 * seeks to each entry's ImageOffset to read its image. Save writes the directory, then all images
 * back to back. ToIcon turns the same bytes into a Drawing Icon.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace GarmeRen.IconEncoder
{
	public class IconHolder
	{
		public ICONDIR iconDirectory;
		public ICONIMAGE[] iconImages;

		/// <summary>
		/// Starts as a one-entry icon with resource type 1 and one default image, so Save and
		/// ToIcon have a directory and image array that agree on the count.
		/// </summary>
		public IconHolder()
		{
			this.iconDirectory.Reserved = 0;
			this.iconDirectory.ResourceType = 1;
			this.iconDirectory.EntryCount = 1;
			ICONIMAGE[] images = new ICONIMAGE[1];
			images[0] = default(ICONIMAGE);
			this.iconImages = images;
		}

		public void Open(string filename)
		{
			this.Open(File.OpenRead(filename));
		}

		public void Open(Stream stream)
		{
			// Disposing the BinaryReader also closes the given stream, so callers cannot keep
			// using it after Open returns.
			using (BinaryReader binaryReader = new BinaryReader(stream))
			{
				this.iconDirectory.Populate(binaryReader);
				// The image array is sized from EntryCount and then indexed into Entries, so
				// Populate must have filled at least that many entries.
				this.iconImages = new ICONIMAGE[(int)this.iconDirectory.EntryCount];
				int i = 0;
				checked
				{
					while (i < this.iconImages.Length)
					{
						binaryReader.BaseStream.Seek((long)this.iconDirectory.Entries[i].ImageOffset, SeekOrigin.Begin);
						this.iconImages[i] = default(ICONIMAGE);
						this.iconImages[i].Populate(binaryReader);
						i++;
					}
				}
			}
		}

		public void Save(string filename)
		{
			using (BinaryWriter bw = new BinaryWriter(File.Create(filename)))
			{
				this.Save(bw);
			}
		}

		public void Save(BinaryWriter bw)
		{
			this.iconDirectory.Save(bw);
			checked
			{
				int i = 0;
				while (i < this.iconImages.Length)
				{
					this.iconImages[i].Save(bw);
					i++;
				}
			}
		}

		public Icon ToIcon()
		{
			Icon result;
			using (BinaryWriter binaryWriter = new BinaryWriter(new MemoryStream()))
			{
				this.Save(binaryWriter);
				// Save leaves the position at the end of the written data, so it is rewound before
				// Icon reads it.
				binaryWriter.BaseStream.Position = 0L;
				result = new Icon(binaryWriter.BaseStream);
			}
			return result;
		}
	}
}
