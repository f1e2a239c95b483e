/*
 * Keeps short string lists per named section under the current user's registry hive. Each section
 * stores a count value plus values item1..itemN; AddToList writes them and GetValuesList reads
 * them back in the same order. Both methods open the key path with CreateSubKey, so merely reading
 * a list creates the empty keys if they are missing.
 */
using System.Collections.Generic;

using Microsoft.Win32;

namespace AlroVex.NetworkLibrary.Designer.Common
{
    /// <summary>
    /// Помощник для работы с параметарми программы в реестре
    /// </summary>
    public class RegistryHelper
    {
        /// <summary>
        /// Name of the value holding how many items a section stores; a missing value reads as 0,
        /// which gives an empty list.
        /// </summary>
        private const string itemsNumber = "itemsNumber";

        /// <summary>
        /// Values are appended under HKCU\Software\SelsaVia Software Labs\NetUtils\sectionName as
        /// item1..itemN, oldest first; duplicates are not checked.
        /// </summary>
        public static void AddToList(string sectionName, string value, int maxItems)
        {
            RegistryKey currentUserKey = Registry.CurrentUser;
            RegistryKey softwareKey = currentUserKey.CreateSubKey("Software");
            RegistryKey selsaviaKey = softwareKey.CreateSubKey("SelsaVia Software Labs");
            RegistryKey netUtilsKey = selsaviaKey.CreateSubKey("NetUtils");
            RegistryKey sectionKey = netUtilsKey.CreateSubKey(sectionName);

            int valuesCount = (int)sectionKey.GetValue(itemsNumber, 0);

            //если слишком много элементов - приходится сдвигать их
            if (valuesCount >= maxItems)
            {
                // With the list full, each item moves down one slot and the new value takes the
                // last one, dropping item1. With maxItems 3 and items A, B, C, adding D gives B,
                // C, D, and the count stays the same.
                for(int i = 2; i <= valuesCount; i++)
                    sectionKey.SetValue("item" + (i - 1).ToString(), (string)sectionKey.GetValue("item" + i.ToString(), ""));
                sectionKey.SetValue("item" + valuesCount.ToString(), value);
            }
            else
            {
                valuesCount++;
                sectionKey.SetValue(itemsNumber, valuesCount);
                sectionKey.SetValue("item" + valuesCount.ToString(), value);
            }
        }

        /// <summary>
        /// Получить список строк из реестра
        /// </summary>
        /// <param name="sectionName">Название секции в реестре</param>
        public static List<string> GetValuesList(string sectionName)
        {
            RegistryKey currentUserKey = Registry.CurrentUser;
            RegistryKey softwareKey = currentUserKey.CreateSubKey("Software");
            RegistryKey selsaviaKey = softwareKey.CreateSubKey("SelsaVia Software Labs");
            RegistryKey netUtilsKey = selsaviaKey.CreateSubKey("NetUtils");
            RegistryKey sectionKey = netUtilsKey.CreateSubKey(sectionName);

            int valuesCount = (int)sectionKey.GetValue(itemsNumber, 0);
            List<string> values = new List<string>();
            // An item missing at an index within the count reads as an empty string.
            for (int i = 1; i <= valuesCount; i++)
                values.Add((string)sectionKey.GetValue("item" + i.ToString(), ""));
            return values;
        }
    }
}
