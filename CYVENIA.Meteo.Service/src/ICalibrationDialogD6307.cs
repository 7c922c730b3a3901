namespace CYVENIA.Meteo.Service
{
  /// <summary>
  /// AT21 -- Уведомление если прибор ответил (при калибровке)
  /// </summary>
  public interface ICalibrationDialogD6307
  {
    /// <summary>
    /// Для пакета после обращения к датчику AT21, если получен ответ
    /// <para>Вывести окно или сообщение "Записано".</para>
    /// </summary>
    void PaketOn();
    /// <summary>
    /// При получении ответа прибора о записи
    /// <para>Вывести окно или сообщение с ответом прибора.</para>
    /// </summary>
    void MessageAnswerSensorCalibrate();
  }
}
