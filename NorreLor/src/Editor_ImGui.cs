/*
 * Editor-side state for ImGui widgets: a fixed-size byte buffer for text input, an enum's names
 * and values for a combo selection, and per-property caches keyed by property name.
 */
using System;
using System.Collections.Generic;

namespace NorreLor
{

    internal class ImGuiTextBuffer
    {
        public byte[] Buffer;
        public bool Modified;
        public int Size;

        public ImGuiTextBuffer(int size)
        {
            Size = size;
            Buffer = new byte[size];
        }

        public void SetString(string txt)
        {
            // The buffer is cleared first, so no bytes of a longer old string stay after the new
            // one. A string of exactly Size characters leaves no zero byte at the end.
            Array.Clear(Buffer, 0, Size);
            // ASCII gives one byte per character, so copying Math.Min(Size, txt.Length) bytes
            // truncates long text; with Size 4, "hello" is stored as "hell".
            System.Buffer.BlockCopy(System.Text.Encoding.ASCII.GetBytes(txt), 0, Buffer, 0, Math.Min(Size, txt.Length));
        }

        public string GetString()
        {
            // The text ends at the first zero byte; if there is none, the whole buffer is decoded.
            var idx = Array.IndexOf(Buffer, (byte)0);
            if (idx != -1)
            {
                return System.Text.Encoding.ASCII.GetString(Buffer, 0, idx);
            }
            return System.Text.Encoding.ASCII.GetString(Buffer);
        }
    }


    internal class ImGuiEnumObject
    {
        public string[] EnumTexts;
        public int[] EnumValues;
        public int EnumSize;
        public int Selected;

        public ImGuiEnumObject(Type enumType, int initialValue = 0)
        {
            EnumTexts = Enum.GetNames(enumType);
            EnumValues = Enum.GetValues(enumType) as int[];
            EnumSize = EnumTexts.Length;
            // Selected is an index into the arrays, not an enum value, and it is -1 when
            // initialValue is not one of the values.
            Selected = Array.IndexOf(EnumValues, initialValue);
        }
    }

    internal class ComponentPropertyCache
    {
        internal Dictionary<string, string> PropLabels;
        internal Dictionary<string, ImGuiTextBuffer> TextBuffers;
        internal Dictionary<string, InspectableAttribute> Attribs;
        internal Dictionary<string, ImGuiEnumObject> Enums;
    }
}
