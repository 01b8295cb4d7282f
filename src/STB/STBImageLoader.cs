/*
 * Decodes encoded image bytes, from a managed array or from unmanaged memory, into an RGBA pixel
 * buffer through native interop calls; each returned pointer stays owned by the caller until it is
 * passed to UnloadTextureData.
 */
using System;
using UnityEngine;
using STBImage;

namespace STB
{
    public static class STBImageLoader
    {
        public static IntPtr LoadTextureDataFromByteArray(byte[] bytes, out int width, out int height, out int channelsInFile, out int dataLength)
        {
            // Output is requested as RGBA whatever channelsInFile reports.
            return STBImageInterop.LoadFromMemory(bytes, out width, out height, out channelsInFile, (int)Channels.RGBA, out dataLength);
        }

        public static IntPtr LoadTextureFromDataPointer(IntPtr inDataPointer, int inDataLength, out int width, out int height, out int channelsInFile, out int dataLength)
        {
            return STBImageInterop.LoadFromMemoryPointer(inDataPointer, inDataLength, out width, out height, out channelsInFile, (int)Channels.RGBA, out dataLength);
        }
        public static void UnloadTextureData(IntPtr dataPointer)
        {
            // Pass only pointers from these loaders.
            STBImageInterop.ImageFree(dataPointer);
        }
    }
}
