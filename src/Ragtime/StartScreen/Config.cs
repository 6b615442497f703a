using LinqToDB.Mapping;
using Ragtime.Data;
using Ragtime.Metadata;
using Ragtime.ViewModel;
using System;
using System.CodeDom.Compiler;

namespace Ragtime.StartScreen
{
    [GeneratedCode("Ragtime", "0")]
    [Ragtime.Metadata.MetadataAttribute("H4sIAAAAAAAACmWRTU7CQBzFrzKZfSkVTDVpS6AFw8YFygGGdkoa+pV2MLoDNizAGA/gHQhK5EPgCv85iVdwaDES3Exm/vPym/fefG/2WuUx8NEDTVIvCnWsFIoY0dCOHC/s6rjPXOkKVwzNjELX66Kmo+PapWUparUh1a/LplQuqSWppipVqW4WS9aFatXLioLRLQloGhOb6rhFuswLaOGOkYTd2QmlYX6v4xyLDe0mifqxAa98wod8xAd8AgsEH7CA1WEAc1jyF03OZZpJwhptpzQxWNKnmvx31toeMknMsjDwBjM+hhls+BS2ArlC/BnWfCBGW4ya9kHkkhS5RHJo2mNRLBGfYSQbmhXZqEUDkvTSIyjzBTtYwRpmCLanbDF+h90JHWYZpeFR3zlmtQgjGN0/xWKfskT0+1/ipaTj019VJ4p8jNpe4TSRqGUvnhMe4FNEmgsbIz4983OWFYllLlrcwddBLrocw4IPBWSZeZDzfzB+AKDUZF4QAgAA", true)]
    [MetadataLocation("Ragtime", "Ragtime.StartScreen.Config", "Ragtime.StartScreen.Config", @"C:\Work\Ragtime\Ragtime.PG\Main\Ragtime\Src\StartScreen\Config.metadata")]
    [MetadataItem(typeof(Config), "b5dd17af-e94c-4373-b71a-ec03d27de411", "")]
    [Table("Config", IsColumnAttributeRequired = true)]
    public class Config : Ragtime.Config.IConfig
    {
        private string ΞData = null;
        private bool ΞDisable = false;

        public static Ragtime.Metadata.Config Metadata { get { return Ragtime.Metadata.Cataloque.GetItem<Ragtime.Metadata.Config>(typeof(Config), true); } }
        public Ragtime.Metadata.Config GetMetadata() { return Metadata; }

        [ColumnDeclaration(Name = "Data", DataType = LinqToDB.DataType.NVarChar, Length = 30, Null = true)]
        [Column(DataType = LinqToDB.DataType.NVarChar, Name = "Data", CanBeNull = true)]
        public string Data
        {
            get
            {
                return ΞData;
            }
            set
            {
                ΞData = value;
            }
        }
        public static Field DataMetadata { get { return ((Collection<Field>)Metadata.Fields).Get("Data"); } }

        [ColumnDeclaration(Name = "Disable", DataType = LinqToDB.DataType.Boolean)]
        [Column(DataType = LinqToDB.DataType.Boolean, Name = "Disable", CanBeNull = false)]
        public bool Disable
        {
            get
            {
                return ΞDisable;
            }
            set
            {
                ΞDisable = value;
            }
        }
        public static Field DisableMetadata { get { return ((Collection<Field>)Metadata.Fields).Get("Disable"); } }

        public static Config Get()
        {
            return Ragtime.Config.Storage.Get<Config>();
        }

        /// <summary>
        /// Метод повторяет генерацию при разгенерации
        /// </summary>
        public void Merge(Object _from)
        {
            var from = (Config)_from; // Источник
            if (from.Data.IsNotNullOrEmpty()) Data = from.Data;
            if (NullOrEmpty.IsNotNullOrEmpty(from.Disable)) Disable = from.Disable;
        }

        /// <summary>
        /// Метод повторяет генерацию при разгенерации
        /// </summary>
        public void Diff(Object _from)
        {
            var from = (Config)_from; // Источник
            if (object.Equals(from.Data, Data) == true) Data = null;
            if (object.Equals(from.Disable, Disable) == true) Disable = default(bool);
        }

        /// <summary>
        /// Метод повторяет генерацию при разгенерации
        /// </summary>
        public void Complete()
        {
            ApplyRules();
        }

        /// <summary>
        /// Метод повторяет генерацию при разгенерации
        /// </summary>
        public void Validate()
        {
            var ruleSet = GetRuleSet(this);
            var location = (string)null;
            ApplicationError.ThrowIf(ruleSet.Data.Required == true && (Data?.Trim() ?? "") == "", () => "Поле " + "'Data': значение не указано" + ". Расположение: " + location);
            ApplicationError.ThrowIf(ruleSet.Disable.Required == true && NullOrEmpty.IsNullOrEmpty(Disable), () => "Поле " + "'Не показывать начальный экран автоматически': значение не указано" + ". Расположение: " + location);
        }

        /// <summary>
        /// Метод повторяет генерацию при разгенерации
        /// </summary>
        public void ApplyRules()
        {
        }
        public IRuleSet GetRuleSet()
        {
            return GetRuleSet(this);
        }

        [GeneratedCode("Ragtime", "0")]
        public class RuleSet : IRuleSet
        {
            public FieldState Data = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public FieldState Disable = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };

            public void ForEach(Action<FieldState> action)
            {
                if (action == null) return;
                action(Data);
                action(Disable);
            }

            public void ReadOnly()
            {
                ForEach(a => a.ReadOnly = true);
            }

            public void TurnRecommendedIntoRequired()
            {
                ForEach(a =>
                {
                    if (a.Recommended == true)
                        a.Required = true;
                });
            }
        }

        /// <summary>
        /// Метод повторяет объявление при разгенерации
        /// </summary>
        public static RuleSet GetRuleSet(Object _entity)
        {
            var result = new RuleSet();

            result.TurnRecommendedIntoRequired(); // По умолчанию рекомендованные поля следует сделать обязательными
            return result;
        }
    }
}
