/*
 * Loads a semicolon-separated table into a string[column, row] array, read from a file under the
 * persistent data path or otherwise from a TextAsset at Resources/csv/<fileName>. The column count
 * comes from the first row, so later rows with more cells lose the extras and shorter rows leave
 * null cells.
 */
using UnityEngine;
using System.IO;

public static class CSVReader {
    static char separator = ';';
    /// <summary>
    /// While true, the persistent-data file is skipped even when it exists, and the Resources asset
    /// is read.
    /// </summary>
    static bool debugMode = true;
    static TextAsset textAsset;

    public static string[,] ReadCsv(string fileName) {
        string data = "";
        string[,] result;


        if (File.Exists(Application.persistentDataPath + "/" + fileName) && !debugMode) {
            StreamReader streamReader = new StreamReader(Application.persistentDataPath + "/" + fileName);
            data = streamReader.ReadToEnd();
            streamReader.Close();
        }
        else {
            textAsset = Resources.Load("csv/" + fileName) as TextAsset;

            if (textAsset != null) {
                data = textAsset.text;
                data.Replace(";", " ; ");
            }
            else {
                Debug.LogError("File doesn´t found in resources: " + fileName);
            }
        }


        // A missing or empty asset leaves data empty, so an error is logged and null is returned.
        if (data != "") {
            // First split rows.
            string[] tableRows = data.Split('\n');
            // Split one of the rows to count columns.
            string[] columns = tableRows[0].Split(separator);

            // For "a;b;c\nd;e" this gives a 3×2 array with result[2,1] left null.
            result = new string[columns.Length, tableRows.Length];

            // Foreach row, assign all column values.
            for (int i = 0; i < tableRows.Length; i++) {
                // Get all columns values
                columns = tableRows[i].Split(separator);

                // Now assign values to the table.
                for (int j = 0; j < columns.Length && j < result.GetLength(0); j++) {
                    result[j, i] = columns[j];
                }
            }

            return result;
        }
        else {
            Debug.LogError("This CSV path doesn´t exist: " + fileName);
            return null;
        }
    }
}
