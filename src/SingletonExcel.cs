/*
 * Reads a comma-separated table into a list of U. The first line names the columns, and columns
 * with empty names are dropped. Each later line passes its kept fields to readFunc, in column
 * order. For the header "id,,name" and the row "1,x,Bob", readFunc receives ["1", "Bob"].
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class SingletonExcel<T> :Singleton <T> where T : Singleton<T>
{
  protected List<U> CreateDataListFromDat<U>(string dataPath, Func<List<string>, U> readFunc)
  {
    var m_parameterList = new List<U>();

    Stream sr = TextAssetUtility.OpenStream(dataPath);
    using (StreamReader sReader = new StreamReader(sr))
    {

      m_parameterList.Clear();

      string nameLine = sReader.ReadLine();

      var names = nameLine.Split(',');

      var loadLaneIndex = new List<int>();

      for (int i = 0; i < names.Length; ++i)
      {
        if (names[i] != string.Empty)
        {
          loadLaneIndex.Add(i);
        }
      }

      while (!sReader.EndOfStream)
      {
        string CsvData = sReader.ReadLine();
          string[] Data = CsvData.Split(',');  // リストへ分解
          List<string> loadDataLane = new List<string>();

          for (int i = 0; i < loadLaneIndex.Count; ++i)
          {
              var lane = loadLaneIndex[i];
              // Fields are split on every comma, with no quoting; a row with fewer fields than the
              // highest kept column throws IndexOutOfRangeException.
              loadDataLane.Add(Data[lane]);
          }

          U dataClass = readFunc(loadDataLane);

          m_parameterList.Add(dataClass);
      }

    }

    return m_parameterList;
  }
}
