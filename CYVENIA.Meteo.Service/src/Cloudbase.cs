using System;

namespace CYVENIA.Meteo.Service
{
    /// <summary>Предстваляет измерение нижней границы облаков.</summary>
    public class Cloudbase : Measuring
    {
        /// <summary>Получает нижнюю границу облачных слоёв. Может содержать null значения.</summary>
        protected int?[] layers;
        protected bool vertical;

        /// <summary>Получает значение нижней границы облачного слоя по указанному индексу.</summary>
        /// <param name="index">Индекс облачного слоя (начиная от нуля).</param>
        /// <returns>Значение нижней границы облачного слоя. Может быть null.</returns>
        public int? this[int index]
        {
            get
            {
                // Index must lie within the layers array, which holds at least 3 entries.
                if(index < 0 || index >= layers.Length)
                {
                    throw new ArgumentOutOfRangeException("index");
                }
                return layers[index];
            }
        }

        /// <summary>Получает указание на то, находится ли облако над прибором(по вертикали).</summary>
        public bool Vertical { get { return vertical; } }

        /// <summary>Инициализирует новый экземпляр Cloudbase.</summary>
        /// <param name="layers">Слои облаков. <value>null</value> обозначения отсутствующего слоя.</param>
        public Cloudbase(params int?[] layers) : this(false, layers)
        {

        }

        /// <summary>Инициализирует новый экземпляр Cloudbase.</summary>
        /// <param name="vertical">Указывает на находится ли облако над прриборомю.</param>
        /// <param name="layers">Слои облаков. <value>null</value> обозначения отсутствующего слоя.</param>
        public Cloudbase(bool vertical, params int?[] layers)
        {
            this.vertical = vertical;
            // Shorter arrays are padded with nulls up to 3; longer arrays are kept whole.
            if(layers.Length < 3)
            {
                Array.Resize(ref layers, 3);
            }

            this.layers = layers;
        }

        /// <summary>Возвращает строковое представление измерения.</summary>
        public override string ToString()
        {
            return String.Format("Layer 1: {0}, Layer 2: {1}, Layer 3: {2}, Vertical: {3}", 
                LayerToString(layers[0]), LayerToString(layers[1]), LayerToString(layers[2]), vertical);
        }

        private static string LayerToString(int? layer)
        {
            // A missing layer prints as "null".
            return layer != null ? layer.ToString() : "null";
        }
    }
}
