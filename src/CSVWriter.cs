/*
 * Joins a string[column, row] array into one text, with cells separated by ';' and rows by '\n'
 * and no trailing newline. It writes the text to Assets/Resources/csv/<fileName>.csv only when a
 * matching Resources asset loads.
 */
using UnityEngine;
using System.IO;

public static class CSVWriter
{
    static char separator = ';';
    static TextAsset textAsset;

    public static void WriteCsv(string fileName, string[,] lineData)
    {
        string data = "";

        for (int i = 0; i < lineData.GetLength(1); i++)
        {
            // A 2×2 array holding a and b in row 0 and c and d in row 1 yields "a;b\nc;d".
            for (int j = 0; j < lineData.GetLength(0); j++)
            {
                data += lineData[j, i];
                if (j < lineData.GetLength(0) - 1)
                    data += separator;
            }
            if (i < lineData.GetLength(1) - 1)
                data += "\n";
        }

        
        textAsset = Resources.Load("csv/" + fileName) as TextAsset;

        if (textAsset != null)
        {
            StreamWriter streamWriter = new StreamWriter("Assets/Resources/csv/" + fileName + ".csv");
            streamWriter.Write(data);
            streamWriter.Close();
        }
        
    }
    
}
