namespace Recar2.Com
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Интерфейс для COM-объекта ядра версии обработки статических снимков
    /// </summary>
    [Guid("37597873-EE37-47F2-AC4A-BC2ACD894B61")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    // ReSharper disable once InconsistentNaming
    internal interface IImageCore
    {
        /// <summary>
        /// Функция распознавания в видеопотоке указанного канала
        /// </summary>
        /// <returns>Массив обнаруженных номеров на снимке. В случае ошибки или таймаута или отсутствия обнаруженных номеров - вернет пустой массив, но не null.</returns>
        IPlatesList RecogOneImageFromCh(
            int channelNum, // ID номер канала
            string fNameToStore = null, // Снимок "машины" будет сохранен по имени, указанному здесь. Можно задать NULL, тогда он сохранен не будет
            string imgType = "jpg", // Тип снимка "машины". Если тип снимка не указан - то по умолчанию это JPG
            int quality = 85 // Качество JPEG
            );
    }
}
