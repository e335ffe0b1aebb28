// Working replacement for GameFramework.DataTable / UnityGameFramework.Runtime DataTableComponent, written from the game's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameFramework.DataTable;
using UnityEngine;

namespace GameFramework.DataTable
{
    public interface IDataTable<T>
    {
        int Count { get; }

        T GetDataRow(int id);

        T[] GetAllDataRows();
    }
}

namespace UnityGameFramework.Runtime
{
    public abstract class DataRowBase
    {
        public abstract int Id { get; }

        public virtual bool ParseDataRow(string dataRowString, object userData) => false;

        public virtual bool ParseDataRow(byte[] dataRowBytes, int startIndex, int length, object userData) => false;
    }

    sealed class DataTable<T> : IDataTable<T> where T : DataRowBase
    {
        readonly List<T> m_Rows = new List<T>();
        readonly Dictionary<int, T> m_ById = new Dictionary<int, T>();

        public DataTable(IEnumerable<DataRowBase> rows)
        {
            foreach (T row in rows)
            {
                m_ById.Add(row.Id, row);
                m_Rows.Add(row);
            }
        }

        public int Count => m_Rows.Count;

        public T GetDataRow(int id) => m_ById.TryGetValue(id, out var row) ? row : null;

        public T[] GetAllDataRows() => m_Rows.ToArray();
    }

    public sealed class DataTableComponent : MonoBehaviour
    {
        // Host side: the folder of the text tables; an asset name stands for <folder>/<TableName>.txt.
        public static string DataTableFolder = Path.Combine(AppContext.BaseDirectory, "DataTables");
        readonly Dictionary<Type, object> m_Tables = new Dictionary<Type, object>();

        public IDataTable<T> GetDataTable<T>() where T : DataRowBase => (IDataTable<T>)m_Tables.GetValueOrDefault(typeof(T));

        // Each line but blank ones and '#' headers goes to a new row's ParseDataRow, in file order.
        public void LoadDataTable(Type dataRowType, string dataTableAssetName, object userData = null)
        {
            // Reads the text file synchronously, so the table exists as soon as this returns;
            // UnityGameFramework instead loads data tables as assets through its resource module
            // and reports completion with events.
            var file = Path.Combine(DataTableFolder, Path.GetFileNameWithoutExtension(dataTableAssetName) + ".txt");
            var rows = new List<DataRowBase>();
            foreach (var line in File.ReadAllLines(file))
            {
                if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
                var row = (DataRowBase)Activator.CreateInstance(dataRowType);
                if (!row.ParseDataRow(line, userData)) throw new InvalidDataException($"{file}: row not parsed: {line}");
                rows.Add(row);
            }
            m_Tables[dataRowType] = Activator.CreateInstance(typeof(DataTable<>).MakeGenericType(dataRowType), rows);
        }
    }
}
