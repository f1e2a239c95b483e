using System;
using System.Windows.Forms;


namespace AlroVex.NetworkLibrary.Designer.Common
{
    public class CommonHelper
    {
        /// <summary>
        /// Преобразовывает строку а число. В случае неверного значения возвращает заданное
        /// значение по умолчанию.
        /// </summary>
        public static int StrToIntDef(string Str, int def)
        {
            int res;
            // TryParse returns false for null, empty, out of range or non-numeric text, so def
            // covers all of these.
            if (int.TryParse(Str, out res))
                return res;
            return def;
        }

        /// <summary>
        /// Преобразовывает строку а число. В случае неверного значения возвращает заданное
        /// значение по умолчанию.        
        /// </summary>        
        public static int StrToIntDef(string Str, int def, string message)
        {
            int res;
            if (int.TryParse(Str, out res))
                return res;

            // The message is shown only on failure, before def is returned.
            MessageBox.Show(message);
            return def;
        }

        /// <summary>
        /// Преобразовывает строку в логическое значение. В случае неверного значения возвращает заданное
        /// значение по умолчанию.        
        /// </summary>
        public static bool StrToBoolDef(string Str, bool def)
        {
            bool res;
            // bool.TryParse accepts only "True" or "False" in any letter case, with surrounding
            // white space; "1" or "yes" gives def.
            if (bool.TryParse(Str, out res))
                return res;
            return def;
        }

        /// <summary>
        /// Преобразовывает строку а число. В случае неверного значения возвращает заданное
        /// значение по умолчанию.
        /// </summary>
        public static long StrToLongDef(string Str, long def)
        {
            long res;
            if (long.TryParse(Str, out res))
                return res;
            return def;
        }

        /// <summary>
        /// сохранить поле РТФ в файл
        /// </summary>
        /// <param name="richTextBox">элемент, текст которого сохраняется</param>       
        public static void SaveRichTextToFile(RichTextBox richTextBox)
        {
            SaveFileDialog SaveLogDialog = new SaveFileDialog();
            SaveLogDialog.DefaultExt = "txt";
            SaveLogDialog.Filter = "Text files (.txt)|*.txt|Rich text files|*.rtf|All files|*.*";
            if (SaveLogDialog.ShowDialog() == DialogResult.OK)
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(SaveLogDialog.FileName);
                // Only a .rtf extension, in any letter case, saves formatted text; every other
                // extension, including none, saves plain text.
                if (fi.Extension.ToLower() == ".rtf")
                    richTextBox.SaveFile(SaveLogDialog.FileName, RichTextBoxStreamType.RichText);
                else
                    richTextBox.SaveFile(SaveLogDialog.FileName, RichTextBoxStreamType.PlainText);
            }
        }

    }
}
