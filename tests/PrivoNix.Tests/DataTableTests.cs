/*
 * Checks the data tables in two ways: by reading rows back, and by cross-references between
 * tables. Each shipped row's text parse must match its file, and a binary encoding of the same
 * values must parse to the same row. The cross-reference checks confirm that the ids the game's
 * readers look up exist. Check reads a row type's .txt file, skips blank and #-prefixed lines, and
 * hands each row with the file's first line as header to Same. Same compares each cell with the
 * property its column names, writes the values into a binary buffer and parses that buffer back
 * through the binary ParseDataRow.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using GameFramework.DataTable;
using UnityGameFramework.Runtime;
using Xunit;

namespace PrivoNix.Tests
{
    public class DataTableTests : GameTest
    {
        [Fact]
        public void EveryShippedRowReadsTheSameFromTextAndBinary()
        {
            Boot();
            Check<TBAI>();
            Check<TBAudio>();
            Check<TBConst>();
            Check<TBLevel>();
            Check<TBLevelMap>();
            Check<TBPropColor>();
            Check<TBShop>();
            Check<TBUpgrade>();
        }

        [Fact]
        public void QuotedCellsUtf8TextAndWideIntsReadTheSame()
        {
            Boot();
            // The row covers quoted cells, non-ASCII text, a negative int and int.MaxValue.
            string line = "\"x\"\t\"7\"\t\"第一级\"\t300\t-5\t16384\t2147483647\t0\t\"1\"";
            TBSystemSettings row = new TBSystemSettings();
            Assert.True(row.ParseDataRow(line, null));
            // The first header entry is skipped by Same, which starts at column 1.
            Same("#\tId\tLevel\tSlot1Cost\tSlot1Value\tSlot2Cost\tSlot2Value\tSlot3Cost\tSlot3Value".Split('\t'), line.Split('\t'), row);
            Assert.Equal("第一级", row.Level);
            Assert.Equal(-5, row.Slot1Value);
            // Both -5 and int.MaxValue take five bytes as 7-bit encoded ints, the widest that
            // encoding produces.
            Assert.Equal(int.MaxValue, row.Slot2Value);
        }

        [Fact]
        public void ShippedTablesHoldWhatTheReadersLookUp()
        {
            Boot();
            IDataTable<TBShop> shop = Table<TBShop>();
            IDataTable<TBPropColor> colors = Table<TBPropColor>();
            foreach (TBLevel level in Table<TBLevel>().GetAllDataRows())
            {
                string[] cities = level.ConfigType.Split('|'), ai = level.AISlots.Split('|');
                // NextLevel must name an existing level row even on the last level.
                Assert.NotNull(Table<TBLevel>().GetDataRow(level.NextLevel));
                Assert.All(cities, id => Assert.NotNull(Table<TBLevelMap>().GetDataRow(int.Parse(id))));
                // Assert.Subset takes the superset first, so every player and AI slot must be one
                // of the level's city ids.
                Assert.Subset(cities.ToHashSet(), level.PlayerSlots.Split('|').Concat(ai).ToHashSet());
                Assert.All(level.LevelAIType.Split('|'), id => Assert.NotNull(Table<TBAI>().GetDataRow(int.Parse(id))));
                Assert.Equal(ai.Length, level.LevelAIType.Split('|').Length);
                // AI city looks count only when their shop row has ItemType 1, and AI soldier
                // looks only when it has ItemType 2. A missing shop row counts as neither, so each
                // level needs one valid look of each kind per AI slot.
                Assert.Equal(ai.Length, level.AICityLook.Split('|').Count(id => shop.GetDataRow(int.Parse(id))?.ItemType == 1));
                Assert.Equal(ai.Length, level.AISoldierLook.Split('|').Count(id => shop.GetDataRow(int.Parse(id))?.ItemType == 2));
                Assert.NotNull(Table<TBUpgrade>().GetDataRow(level.AIArmyLevel));
                Assert.NotNull(Table<TBUpgrade>().GetDataRow(level.AICityLevel));
                // Every color row except 99999 must list, in AIColor, at least as many existing
                // color ids as the level has AI slots.
                Assert.All(colors.GetAllDataRows().Where(c => c.Id != 99999), c => Assert.True(c.AIColor.Split('|').Count(id => colors.GetDataRow(int.Parse(id)) != null) >= ai.Length));
            }
            // Upgrade ids must run 1 to Count, in order and without gaps.
            Assert.Equal(Enumerable.Range(1, Table<TBUpgrade>().Count), Table<TBUpgrade>().GetAllDataRows().Select(r => r.Id));
            TBShop[] items = shop.GetAllDataRows();
            // Shop rows must already be stored in order of LevelUnlock.
            Assert.Equal(items.OrderBy(r => r.LevelUnlock).Select(r => r.Id), items.Select(r => r.Id));
            Assert.Equal(new[] { 1, 2, 3 }, items.Select(r => r.ItemType).Distinct().OrderBy(t => t));
            // For item type 3, Prefab holds a color row id.
            Assert.All(items.Where(r => r.ItemType == 3), r => Assert.NotNull(colors.GetDataRow(int.Parse(r.Prefab))));
            Assert.NotNull(colors.GetDataRow(99999));
            // Each color is six upper-case hex digits.
            Assert.All(colors.GetAllDataRows(), c => Assert.Matches("^[0-9A-F]{6}\\|[0-9A-F]{6}\\|[0-9A-F]{6}$", c.CityColor + "|" + c.SoldierColor + "|" + c.PlaneColor));
            Assert.All(new[] { 1, 2, 3, 4, 5, 6, 7, 9, 10, 11, 12, 13, 14, 15, 16, 17 }, id => Assert.NotNull(Table<TBAudio>().GetDataRow(id)));
            // float.Parse without a culture uses the current one and throws on a value it cannot
            // read.
            Assert.All(Enumerable.Range(1, 5), id => float.Parse(Table<TBConst>().GetDataRow(id).ConfigValue));
        }

        private static IDataTable<T> Table<T>() where T : DataRowBase => GameEntry.DataTable.GetDataTable<T>();

        // The loaded rows against their file: the header names the property of each column.
        private static void Check<T>() where T : DataRowBase, new()
        {
            string[] lines = File.ReadAllLines(Path.Combine(DataTableComponent.DataTableFolder, typeof(T).Name + ".txt"));
            string[] rows = lines.Where(l => l.Trim().Length > 0 && !l.StartsWith("#")).ToArray();
            T[] loaded = Table<T>().GetAllDataRows();
            // Rows are paired by index, so the loaded rows must be in file order as well as equal
            // in count.
            Assert.Equal(rows.Length, loaded.Length);
            for (int i = 0; i < rows.Length; i++)
            {
                Same(lines[0].Split('\t'), rows[i].Split('\t'), loaded[i]);
            }
        }

        // Each cell is in the text row's property of its column; the binary row written from those
        // values (7-bit ints, length-prefixed UTF-8 strings), read from inside a larger buffer,
        // gives every public property the same value.
        private static void Same<T>(string[] header, string[] cells, T textRow) where T : DataRowBase, new()
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8);
            // Two leading 0xFF bytes make the parser honour the offset of 2.
            writer.Write(new byte[] { 0xFF, 0xFF });
            for (int c = 1; c < header.Length; c++)
            {
                object value = typeof(T).GetProperty(header[c]).GetValue(textRow);
                // Quotes are stripped before comparing, and ints are compared as invariant digits.
                Assert.Equal(cells[c].Trim('"'), Convert.ToString(value, CultureInfo.InvariantCulture));
                // Only int and string columns are encoded, since any other value meets the string
                // cast.
                if (value is int number) writer.Write7BitEncodedInt(number);
                else writer.Write((string)value);
            }
            // The length is taken before the trailing 0xFF is written, so the parse must stop at
            // the length and not at the buffer's end.
            int length = (int)stream.Length - 2;
            writer.Write((byte)0xFF);
            T binaryRow = new T();
            Assert.True(binaryRow.ParseDataRow(stream.ToArray(), 2, length, null));
            // Every public property is compared, including any the header does not name.
            foreach (PropertyInfo property in typeof(T).GetProperties())
            {
                Assert.Equal(property.GetValue(textRow), property.GetValue(binaryRow));
            }
        }
    }
}
