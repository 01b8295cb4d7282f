// Stand-in for the STBImage native binding: it hands on to the StbImageSharp package and returns
// the pixels in unmanaged memory, as stb_image's C calls do; bytes that are no image give a zero
// pointer.
using System;
using System.Runtime.InteropServices;
using StbImageSharp;

namespace STBImage
{
	public enum Channels { Default = 0, Grey = 1, GreyAlpha = 2, RGB = 3, RGBA = 4 }

	public static class STBImageInterop
	{
		public static IntPtr LoadFromMemory(byte[] buffer, out int width, out int height, out int channelsInFile, int desiredChannels, out int dataLength)
		{
			width = height = channelsInFile = dataLength = 0;
			ImageResult image;
			try
			{
				image = ImageResult.FromMemory(buffer, (ColorComponents)desiredChannels);
			}
			catch (Exception)
			{
				return IntPtr.Zero;
			}
			width = image.Width;
			height = image.Height;
			channelsInFile = (int)image.SourceComp;
			dataLength = image.Data.Length;
			IntPtr data = Marshal.AllocHGlobal(dataLength);
			Marshal.Copy(image.Data, 0, data, dataLength);
			return data;
		}

		public static IntPtr LoadFromMemoryPointer(IntPtr buffer, int length, out int width, out int height, out int channelsInFile, int desiredChannels, out int dataLength)
		{
			byte[] bytes = new byte[length];
			Marshal.Copy(buffer, bytes, 0, length);
			return LoadFromMemory(bytes, out width, out height, out channelsInFile, desiredChannels, out dataLength);
		}

		public static void ImageFree(IntPtr data) => Marshal.FreeHGlobal(data);
	}
}
