using System;
using System.Collections.Generic;
using System.Drawing;
using Mallenom;
using Verify = Mallenom.Verify;
using Mallenom.Storage;
using Mallenom.Imaging;

namespace Recar2.UI {
  /// <summary>
  /// Представляет конфигурацию контроллера видеокадров на основе FrameImage и сериализует её в произвольное хранилище.
  /// </summary>
  internal sealed class FrameImageVideoDisplayControllerConfiguration {

    /// <summary>
    /// Возвращает или присваивает значение "Показывать подпись номера канала при воспроизведении видеопотока".
    /// </summary>
    public bool ShowChannelName {
      get;
      set;
    }
    /// <summary>
    /// Возвращает или присваивает значение "Показывать информацию о количестве кадров в секунду при воспроизведении видеопотока".
    /// </summary>
    public bool ShowFps {
      get;
      set;
    }
    /// <summary>
    /// Возвращает или присваивает значение видимости виджетов видеоисточника.
    /// </summary>
    public OverlayVisibility VideoSourceWidgetsVisibility {
      get;
      set;
    }
    /// <summary>
    /// Возвращает или присваивает значение "Показывать видеопоток".
    /// </summary>
    public bool ShowVideoStream {
      get;
      set;
    }
    /// <summary>
    /// Возвращает или присваивает значение "Показывать контрастное промежуточное изображение".
    /// </summary>
    public bool ShowImageContrast {
      get;
      set;
    }
    /// <summary>
    /// Возвращает или присваивает значение "Показывать стадии распознавания".
    /// </summary>
    public bool ShowRecognitionStage {
      get;
      set;
    }
    /// <summary>
    /// Возвращает или присваивает значение "Показывать распознанный номер".
    /// </summary>
    public bool ShowRecognizedNumber {
      get;
      set;
    }
    /// <summary>
    /// Возвращает или присваивает окно контрастного промежуточного изображения.
    /// </summary>
    public Rectangle ImageContrastBounds {
      get;
      set;
    }
    /// <summary>
    /// Возвращает или присваивает значение "Показывать данные поиска движения".
    /// </summary>
    public bool ShowMotionData {
      get;
      set;
    }
    /// <summary>
    /// Возвращает значение, указывающее, что хотя бы один параметр конфигурации установлен в состояние, отличное от значения по умолчанию.
    /// </summary>
    public bool IsNotDefault {
      // Must mirror the Default constants. ImageContrastBounds is not checked, so a configuration
      // that differs only in its bounds still counts as default.
      get {
        return !ShowChannelName ||
               !ShowFps ||
               !ShowVideoStream ||
               ShowImageContrast ||
               ShowRecognitionStage ||
               ShowMotionData ||
               !ShowRecognizedNumber ||
               VideoSourceWidgetsVisibility != OverlayVisibility.WhileMouseOver;
      }
    }


    /// <summary>
    /// Инициализирует конфигурацию параметрами по умолчанию.
    /// </summary>
    public FrameImageVideoDisplayControllerConfiguration() {
      // These values must equal the Default constants. Otherwise Save would skip values that Load
      // does not restore, or write values that Load already assumes.
      ShowChannelName = true;
      ShowFps = true;
      ShowRecognizedNumber = true;
      ShowVideoStream = true;
      ShowImageContrast = false;
      ShowRecognitionStage = false;
      ShowMotionData = false;
      VideoSourceWidgetsVisibility = OverlayVisibility.WhileMouseOver;
    }

    /// <summary>
    /// Загружает параметры конфигурации из указанного контроллера.
    /// </summary>
    /// <param name="controller">
    /// Содержащий исходные значения параметров контроллер.
    /// </param>
    public void FetchFrom(FrameImageVideoDisplayController controller) {
      Verify.Argument.IsNotNull(controller, "controller");
      ShowVideoStream = controller.ShowVideoStream;
      ShowChannelName = controller.ShowChannelName;
      // FPS visibility is stored on the controller's image, not on the controller itself.
      ShowFps = controller.Image.FPSVisible;
      ShowImageContrast = controller.ShowImageContrast;
      ImageContrastBounds = controller.ImageContrastBounds;
      ShowRecognitionStage = controller.ShowRecognitionStage;
      ShowMotionData = controller.ShowMotionData;
      ShowRecognizedNumber = controller.ShowRecognizedNumber;
      VideoSourceWidgetsVisibility = controller.VideoSourceWidgetsVisibility;
    }
    /// <summary>
    /// Применяет параметры данной конфигурации к указанному контроллеру.
    /// </summary>
    /// <param name="controller">
    /// Контроллер, к которому будут применены параметры конфигурации.
    /// </param>
    public void ApplyTo(FrameImageVideoDisplayController controller) {
      Verify.Argument.IsNotNull(controller, "controller");
      controller.ShowChannelName = ShowChannelName;
      controller.Image.FPSVisible = ShowFps;
      controller.ShowVideoStream = ShowVideoStream;
      controller.ShowRecognitionStage = ShowRecognitionStage;
      controller.ShowMotionData = ShowMotionData;
      controller.ShowRecognizedNumber = ShowRecognizedNumber;
      controller.VideoSourceWidgetsVisibility = VideoSourceWidgetsVisibility;
      // Bounds are set before ShowImageContrast is switched on, so the overlay opens in the stored
      // rectangle. Empty bounds leave the controller's current rectangle in place.
      if (ShowImageContrast) {
        if (!ImageContrastBounds.IsEmpty)
          controller.ImageContrastBounds = ImageContrastBounds;
      }
      controller.ShowImageContrast = ShowImageContrast;
    }

    /// <summary>
    /// Writes only values that differ from the default. Load fills omitted values from Default, so
    /// changing a Default constant changes how existing stored configurations read back.
    /// </summary>
    private static void SaveIfNotDefault<T>(IObjectStorageWriter writer, string name, T value, T defaultValue) {
      if (!EqualityComparer<T>.Default.Equals(value, defaultValue)) {
        writer.WriteParameter(name, value);
      }
    }

    /// <summary>
    /// Сохраняет текущие параметры конфигурации в указанном писателе хранилища.
    /// </summary>
    /// <param name="writer">
    /// Писатель хранилища, в который будут записаны параметры конфигурации.
    /// </param>
    public void Save(IObjectStorageWriter writer) {
      Verify.Argument.IsNotNull(writer, "writer");

      SaveIfNotDefault(writer, "ShowChannelName", ShowChannelName, Default.ShowChannelName);
      SaveIfNotDefault(writer, "ShowFps", ShowFps, Default.ShowFps);
      SaveIfNotDefault(writer, "VideoSourceWidgetsVisibility", VideoSourceWidgetsVisibility, Default.VideoSourceWidgetsVisibility);
      SaveIfNotDefault(writer, "ShowVideoStream", ShowVideoStream, Default.ShowVideoStream);
      SaveIfNotDefault(writer, "ShowRecognitionStage", ShowRecognitionStage, Default.ShowRecognitionStage);
      SaveIfNotDefault(writer, "ShowMotionData", ShowMotionData, Default.ShowMotionData);
      // The contrast flag and its bounds are written only together, and only when the overlay is
      // on with a non-empty rectangle. In every other case nothing is written and Load gets false.
      if (ShowImageContrast && !ImageContrastBounds.IsEmpty) {
        writer.WriteParameter("ShowImageContrast", ShowImageContrast);
        IObjectStorageWriter contrastBoundsStorage = writer.BeginChildObject("ImageContrastBounds");
        contrastBoundsStorage.WriteAttribute("X", ImageContrastBounds.X);
        contrastBoundsStorage.WriteAttribute("Y", ImageContrastBounds.Y);
        contrastBoundsStorage.WriteAttribute("Width", ImageContrastBounds.Width);
        contrastBoundsStorage.WriteAttribute("Height", ImageContrastBounds.Height);
        writer.EndChildObject(contrastBoundsStorage);
      }
      SaveIfNotDefault(writer, "ShowRecognizedNumber", ShowRecognizedNumber, Default.ShowRecognizedNumber);
    }

    private static class Default {
      public const bool ShowChannelName = true;
      public const bool ShowFps = true;
      public const OverlayVisibility VideoSourceWidgetsVisibility = OverlayVisibility.WhileMouseOver;
      public const bool ShowVideoStream = true;
      public const bool ShowImageContrast = false;
      public const bool ShowRecognitionStage = false;
      public const bool ShowRecognizedNumber = true;
      public const bool ShowMotionData = false;
    }

    /// <summary>
    /// Загружает параметры конфигурации из указанного читателя хранилища.
    /// </summary>
    /// <param name="reader">
    /// Читатель хранилища, из которого будут загружены параметры конфигурации.
    /// </param>
    public void Load(IObjectStorageReader reader) {
      Verify.Argument.IsNotNull(reader, "reader");

      // Any parameter missing from storage falls back to its Default constant.
      ShowChannelName = reader.TryReadParameter("ShowChannelName", Default.ShowChannelName);
      ShowFps = reader.TryReadParameter("ShowFps", Default.ShowFps);
      ShowVideoStream = reader.TryReadParameter("ShowVideoStream", Default.ShowVideoStream);
      ShowRecognitionStage = reader.TryReadParameter("ShowRecognitionStage", Default.ShowRecognitionStage);
      ShowMotionData = reader.TryReadParameter("ShowMotionData", Default.ShowMotionData);
      ShowImageContrast = reader.TryReadParameter("ShowImageContrast", Default.ShowImageContrast);
      ShowRecognizedNumber = reader.TryReadParameter("ShowRecognizedNumber", Default.ShowRecognizedNumber);
      VideoSourceWidgetsVisibility = reader.TryReadParameter("VideoSourceWidgetsVisibility", Default.VideoSourceWidgetsVisibility);
      // Bounds are read only when the contrast overlay is on; otherwise the current
      // ImageContrastBounds is kept. A missing child gives Rectangle.Empty, which ApplyTo ignores.
      if (ShowImageContrast) {
        IObjectStorageReader boundsStorage = reader.TryGetChildStorage("ImageContrastBounds");
        if (boundsStorage != null) {
          ImageContrastBounds = new Rectangle(
            boundsStorage.ReadAttribute<int>("X"),
            boundsStorage.ReadAttribute<int>("Y"),
            boundsStorage.ReadAttribute<int>("Width"),
            boundsStorage.ReadAttribute<int>("Height")
          );
        } else {
          ImageContrastBounds = Rectangle.Empty;
        }
      }
    }

  }
}
