using System.Runtime.InteropServices;

namespace Recar2
{
    /// <summary>
    /// Решение о типе распознанного номера.
    /// </summary>
    [ComVisible(false)]
    public enum RecognitionDecision
    {
        /// <summary>
        /// Значение не определено.
        /// </summary>
        Undefined,

        /// <summary>
        /// Обычный легальный номер.
        /// </summary>
        Legal,

        /// <summary>
        /// Транзитный номер ПФ.
        /// </summary>
        Illegal,

        /// <summary>
        /// Дипломатический номер.
        /// </summary>
        Diplomatic,

        /// <summary>
        /// Кириллический номер.
        /// </summary>
        Cyrillic,

        /// <summary>
        /// Иногородний номер.
        /// </summary>
        Foreign,
    }

    /// <summary>
    /// Скорость видеоканала.
    /// </summary>
    [ComVisible(false)]
    public enum ChannelSpeed
    {
        /// <summary>
        /// Максимальная скорость обработки.
        /// </summary>
        Full = 0,

        /// <summary>
        /// Обработка не быстрее, чем 10 кадров в секунду.
        /// </summary>
        Tenfold,
    }

    public enum AlgorithmVersion
    {
        Base = 0,
        PreLocalization = 1,
        Lite = 2
    }

    [ComVisible(false)]
    public enum MovementDirection : byte
    {
        /// <summary>
        /// Passed to COM clients as a plain int: 0, 1 or 2.
        /// </summary>
        Undefined = 0,
        BottomUp = 1,
        TopDown = 2
    }
}
