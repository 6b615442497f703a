/*
 * Describes a cross-filter dashboard named Test, with its parameter set and its row type. The
 * static Metadata property of Test looks up the CrossFilterDashboard catalogue item for
 * typeof(Test). The nested Parameters and Record classes read their own parameter collection or
 * fields from that item by name. Record is mapped to the Record table through LinqToDB column
 * attributes and gets typed table accessors from Database. GetData builds an in-memory array of
 * four sample records.
 */
using LinqToDB.Mapping;
using Ragtime.Data;
using System;

namespace Ragtime.Test
{
  [ Ragtime.Metadata.MetadataItem(typeof(Test), "a71b3f2b-63cd-4cdb-b4b2-beb8082eee8b", "") ]
  [ Ragtime.Metadata.MetadataLocation(@"Ragtime", @"Ragtime.Test.Test", @"Ragtime.Test.Test", @"C:\Work\Ragtime\Ragtime.PG\Main\Ragtime\Src\Analysis\CrossFilterDashboard\Test\Test.metadata") ]
  [ Ragtime.Metadata.Metadata(@"H4sIAAAAAAAACoVS0UrDMBR9F/yHkPeuazt0YNuxtJ0IKmPubewha7Ou0DYjTcQ+6ov/4FeIIAgD/YXuS/wFs7bDtQ58SW7uPefcc5N8b77MwUMSg3vCsoimFtQ6XQhI6tMgSkMLCr5U+nBgmw6jWTaKYk6Yi7PVgmIWgKvAgsNzDRkjHSlnhuMqPcdFCuohXUEe6nf7uud5fQTBLU5ItsY+seAEhzxKSGdKMl4VLFjGtjnGTB5lizo91iCY5msZRanEqrY5IT5lgW2OIhIHNWq37nEZZ9I3BM4KM+5ijqu0jzkJKctLjUOuUxZ43ua3YDc4FUvsc8EI+wc6TKjYma1AARWLmPwB3YkkwUcw6n6+0v/eowZBSc6qWS+aLS4ZFWsSODQWSSqTEY9ltngpPotN8bF9Lt63j9un4q14LVs0lPWWcsNXLYywHLlNNH6Jh3fTFHCpCFepqF7uGudUcPv0BICZo81njj6vYkPuplqXTfXYR7N/AGrMyw+oAgAA", true) ]
  [ global::System.CodeDom.Compiler.GeneratedCode("Ragtime", "0") ]
  public class Test 
  {
    /// <summary>
    /// Gives instances the same catalogue item as the static Metadata property.
    /// </summary>
    public Ragtime.Metadata.CrossFilterDashboard GetMetadata () => Metadata;
    /// <summary>
    /// Parameter set of the dashboard; its metadata is the Parameters collection of the dashboard's
    /// catalogue item.
    /// </summary>
    [ Ragtime.Metadata.Metadata(typeof(Test), "Parameters", true) ]
    public class Parameters: Ragtime.Data.Parameters
    {
      /// <summary>
      /// Not cached, so every read goes back through the catalogue lookup in Test.Metadata.
      /// </summary>
      public static Ragtime.Metadata.Parameter.Collection Metadata { get => global::Ragtime.Test.Test.Metadata.Parameters; }
      /// <summary>
      /// Reading P1 first adds its metadata to Requested, so the base class can see which
      /// parameters were consulted; setting P1 does not touch Requested.
      /// </summary>
      public int P1 { get { Requested.Add(P1Metadata); return ΞP1; } set { ΞP1 = value; } }
      /// <summary>
      /// Looked up by the string "P1", which must match the parameter name in the metadata
      /// collection.
      /// </summary>
      public static Ragtime.Metadata.Parameter P1Metadata { get => Metadata.Get("P1"); }
      public override void Complete()
      {
      }
      public override void Validate()
      {
        // Required-value checks run in the base class against the full parameter collection.
        ValidateRequired(Metadata);
      }
      /// <summary>
      /// Builds a TableFilter for row type T from this parameter collection, using the base class
      /// overload.
      /// </summary>
      public Ragtime.TableViewer.TableFilter GetFilter<T>()
      {
        return GetFilter<T>(Metadata);
      }
      /// <summary>
      /// Backing store for P1; it is 0 until assigned.
      /// </summary>
      int ΞP1;
    }
    /// <summary>
    /// With IsColumnAttributeRequired = true, LinqToDB maps only members marked with Column. The
    /// static metadata properties and backing fields therefore stay out of the table mapping.
    /// </summary>
    [ Ragtime.Metadata.MetadataItem(typeof(Test), "534c6043-87ca-db5d-41a2-d590e751a8ef", "Record") ]
    [ LinqToDB.Mapping.Table(@"Record", IsColumnAttributeRequired = true) ]
    [ global::System.CodeDom.Compiler.GeneratedCode("Ragtime", "0") ]
    [ Ragtime.Metadata.MetadataLocation(@"Ragtime", @"Ragtime.Test.Test", @"Ragtime.Test.Test", @"C:\Work\Ragtime\Ragtime.PG\Main\Ragtime\Src\Analysis\CrossFilterDashboard\Test\Test.metadata") ]
    [ Ragtime.Metadata.Metadata(typeof(Test), "Record", false) ]
    public class Record
    {
      /// <summary>
      /// Field metadata comes from the Record member of the dashboard's catalogue item.
      /// </summary>
      public static Ragtime.Metadata.DataClass Metadata { get => global::Ragtime.Test.Test.Metadata.Record; }
      /// <summary>
      /// The Column and ColumnDeclaration attributes must agree on name and data type; the
      /// ColumnDeclaration also limits the value to 30 characters and allows null.
      /// </summary>
      [ LinqToDB.Mapping.Column(@"Name", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar) ]
      [ Ragtime.Data.ColumnDeclaration(Name = "Name", DataType = LinqToDB.DataType.NVarChar, Length = 30, Null = true) ]
      public string Name { get { return ΞName; } set { ΞName = value; } }
      /// <summary>
      /// Fields are found by string name, so renaming a property also requires renaming the field
      /// in the metadata.
      /// </summary>
      public static Ragtime.Metadata.Field NameMetadata { get => Metadata.Fields.Get("Name"); }
      [ LinqToDB.Mapping.Column(@"Categoty", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar) ]
      [ Ragtime.Data.ColumnDeclaration(Name = "Categoty", DataType = LinqToDB.DataType.NVarChar, Length = 30, Null = true) ]
      public string Categoty { get { return ΞCategoty; } set { ΞCategoty = value; } }
      public static Ragtime.Metadata.Field CategotyMetadata { get => Metadata.Fields.Get("Categoty"); }
      [ LinqToDB.Mapping.Column(@"Manufacturer", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar) ]
      [ Ragtime.Data.ColumnDeclaration(Name = "Manufacturer", DataType = LinqToDB.DataType.NVarChar, Length = 30, Null = true) ]
      public string Manufacturer { get { return ΞManufacturer; } set { ΞManufacturer = value; } }
      public static Ragtime.Metadata.Field ManufacturerMetadata { get => Metadata.Fields.Get("Manufacturer"); }
      /// <summary>
      /// Amount and Summa are non-nullable doubles and default to 0.
      /// </summary>
      [ LinqToDB.Mapping.Column(@"Amount", CanBeNull = false, DataType = LinqToDB.DataType.Double) ]
      [ Ragtime.Data.ColumnDeclaration(Name = "Amount", DataType = LinqToDB.DataType.Double) ]
      public double   Amount { get { return ΞAmount; } set { ΞAmount = value; } }
      public static Ragtime.Metadata.Field AmountMetadata { get => Metadata.Fields.Get("Amount"); }
      [ LinqToDB.Mapping.Column(@"Summa", CanBeNull = false, DataType = LinqToDB.DataType.Double) ]
      [ Ragtime.Data.ColumnDeclaration(Name = "Summa", DataType = LinqToDB.DataType.Double) ]
      public double   Summa { get { return ΞSumma; } set { ΞSumma = value; } }
      public static Ragtime.Metadata.Field SummaMetadata { get => Metadata.Fields.Get("Summa"); }
      /// <summary>
      /// Returns the LinqToDB table for Record from Database.GetTable; the generic overload accepts
      /// Record or a subclass of it.
      /// </summary>
      public static LinqToDB.ITable<global::Ragtime.Test.Test.Record> Table() => Ragtime.Data.Database.GetTable<global::Ragtime.Test.Test.Record>();
      public static LinqToDB.ITable<T> Table<T>() where T: global::Ragtime.Test.Test.Record => Ragtime.Data.Database.GetTable<T>();
      public static LinqToDB.ITable<global::Ragtime.Test.Test.Record> Table(bool withCalculatedFields) => Ragtime.Data.Database.GetTable<global::Ragtime.Test.Test.Record>();
      public Ragtime.Metadata.DataClass GetMetadata () => Metadata;
      string ΞName;
      string ΞCategoty;
      string ΞManufacturer;
      double   ΞAmount;
      double   ΞSumma;
    }
    /// <summary>
    /// Returns four fixed records that all share one Categoty, with Amount values of 1 to 3 and
    /// Summa values of 5000 to 20000.
    /// </summary>
    public Record[] GetData(Parameters parameters)
    {
      return new Record[] {
        new Record { Categoty = "Мебель", Name = "Стол", Manufacturer = "Икея", Amount = 1, Summa = 10000 },
        new Record { Categoty = "Мебель", Name = "Стул", Manufacturer = "Икея", Amount = 2, Summa = 5000 },
        new Record { Categoty = "Мебель", Name = "Шкаф", Manufacturer = "noname", Amount = 1, Summa = 20000 },
        new Record { Categoty = "Мебель", Name = "Комод", Manufacturer = "noname", Amount = 3, Summa = 15000 }
      };
    }
    /// <summary>
    /// Every Metadata lookup in this file ends here, keyed by typeof(Test).
    /// </summary>
    public static Ragtime.Metadata.CrossFilterDashboard Metadata { get => Ragtime.Metadata.Cataloque.GetItem<Ragtime.Metadata.CrossFilterDashboard>(typeof(Test), true); }
  }
}
