namespace Recar2.Com
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Интерфейс для работы со списком из "машин", распознанных на статическом снимке
    /// </summary>
    [Guid("1772B4B0-AB26-40ED-895C-46391B9B27D0")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComVisible(true)]
    /// <summary>
    /// Интерфейс списка "машин", распознанных на статическом изображении
    /// </summary>
    // ReSharper disable once InconsistentNaming
    public interface IPlatesList
    {
        /// <summary>
        /// Количество "машин" в списке
        /// </summary>
        int Length { get; }

        /// <summary>
        /// Функция получения ссылки на объект номера-СТС на изображении
        /// </summary>
        /// <param name="i">Индекс из списка</param>
        /// <returns>Ссылка на объект, содержащий распознанную информацию. NULL - если индекс неверный.</returns>
        IRecarSolution GetPlate(int i);
    }
}
