namespace Recar2.Com
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Интерфейс для объекта с информаций о распознанной машине
    /// </summary>
    [Guid("620E1044-CF91-4854-801F-F78977D78D27")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComVisible(true)]
    /// <summary>
    /// Интерфейс рузультата распознавания номера
    /// </summary>
    // ReSharper disable once InconsistentNaming
    public interface IRecarSolution
    {
        /// <summary>
        /// Номер (ID) камеры, ассоциированной с каналом, 
        /// откуда получен результат распознавания
        /// </summary>
        int CameraId
        {
            // The same value as the channel Id, zero-based, while stored file names use Id + 1.
            get;
        }

        /// <summary>
        /// Номер машины, распознанный на картинке
        /// </summary>
        string Number
        {
            get;
        }

        /// <summary>
        /// Тип машины, распознанный
        /// </summary>
        string NumberType
        {
            get;
        }

        /// <summary>
        /// Время, когда был распознан номер
        /// </summary>
        DateTime TimeStamp
        {
            // The best frame's timestamp, not the moment the event was raised; the native callback
            // sends it as UTC seconds.
            get;
        }

        /// <summary>
        /// Направление движения машины
        /// </summary>
        int MovementDirection
        {
            // Values follow the MovementDirection enum: 0, 1 or 2.
            get;
        }

        /// <summary>
        /// Имя файла картинки, в котором получен результат распознавания
        /// </summary>
        string ImageFileName
        {
            // Empty when image storage is disabled.
            get;
        }

        /// <summary>
        /// Сохранение распознанного кадра в указанный файл
        /// </summary>
        /// <param name="filename">полный путь файла</param>
        void SaveImageToFile(string filename);
    }
}
