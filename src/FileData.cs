/*
 * Holds a coin count as a string in the static coinstring and keeps it as UTF-8 text in one file
 * under Application.persistentDataPath. loadFile replaces coinstring with the file's contents when
 * the file exists, and saveFile writes coinstring back to it.
 */
using UnityEngine;
using System.IO;
using System.Text;

public class FileData {
    //保存游戏数据的文件名
    public const string FILE_SAVEDATA = "appsave.v1";

    /// <summary>
    /// Stays "0" until loadFile reads a saved value.
    /// </summary>
    public static  string coinstring = "0";

    /// <summary>
    /// 保存的文件目录
    /// </summary>
    public static string SaveFilesPath
    {
        get
        {
            return Application.persistentDataPath;
        }
    }

    /// <summary>
    /// 保存数据的文件路径
    /// </summary>
    /// <param name="file"></param>
    public static string SaveDataPath(string file)
    {
        // The file name gets a leading slash because pathCombine only concatenates; for example,
        // "appsave.v1" yields persistentDataPath + "/appsave.v1".
        return pathCombine(SaveFilesPath,string.Format("/{0}",file));
        
    }
    /// <summary>
    /// 拼接路径
    /// </summary>
    /// <param name="mainPath"></param>
    /// <param name="path"></param>
    /// <returns></returns>
    public static string pathCombine(string mainPath, string path)
    {
        return mainPath + path ;
    }

    //读取本地文件中的金币数
    public static bool loadFile()
    {
        //判断文件是否存在
        string filePath = SaveDataPath(FILE_SAVEDATA);
        // A missing file leaves coinstring unchanged and returns false.
        if (!File.Exists(filePath))
        {
            return false;
        }
        byte[] buffer = File.ReadAllBytes(filePath);
        if (buffer == null)
        {
            return false;
        }
        StringBuilder str = new StringBuilder(buffer.Length);
        Encoding enconding=Encoding.UTF8  ;
        coinstring = enconding.GetString(buffer, 0, buffer.Length);

        return true;
    }

    /// <summary>
    /// 保存金币数到文件
    /// </summary>
    public static bool saveFile()
    {
        string filePath = SaveDataPath(FILE_SAVEDATA);
        try
        {
            // Deleting first matters because File.OpenWrite does not truncate. Writing "5" over an
            // existing "120" would otherwise leave "520".
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            byte[] buffer = System.Text.Encoding.UTF8.GetBytes(coinstring);

            using (FileStream fileStream = File.OpenWrite(filePath))
            {
                fileStream.Write(buffer, 0, buffer.Length);
                fileStream.Flush();
                fileStream.Close();
            }
        }
        catch (System.IO.IOException e)
        {
            Logger.LogError(e.ToString());
        }


        return true;
    }
}
