using System;
using System.Collections.Generic;
using System.Text;


namespace CYVENIA.Meteo.Service
{
  /// <summary>
  /// Трансмиссометер АТ-21
  /// <para>Принципы работы и способы подключения к внешним устройствам рассмотрены в «Руководстве по эксплуатации» (РЭ)</para>
  /// </summary>
  public class TransmissometerAt21 : Transmissometer
  {
    #region Перечисления

    /// <summary>
    /// Состояния прибора (статус)
    /// </summary>
    [Flags]
    public enum Status
      : int
    {
      /// <summary>
      /// Работа в стандартном режиме
      /// </summary>
      Correct = 0x30,
      /// <summary>
      /// Вскрыта крышка
      /// </summary>
      OpenCover = 0x31,
      /// <summary>
      /// Необходима юстировка
      /// </summary>
      RequiredAdjustment = 0x32,
      /// <summary>
      /// Включена обработка отражения защитного стекла
      /// </summary>
      TurnOnHandleOfProtectiveGlass = 0x34,
      /// <summary>
      /// Включена обработка канала пропускания
      /// </summary>
      TurnOnHandleOfTransmissionChannel = 0x38
    }

    /// <summary>
    /// Режимы прибора (режим)
    /// <para>для индикатора режимов на ПК</para>
    /// </summary>
    [Flags]
    public enum Mode : byte
    {
      /// <summary>
      /// Истинная видимость
      /// </summary>
      Mdv = 0x30,
      /// <summary>
      /// Значение нефелометра
      /// </summary>
      Nephelometer = 0x31,
      /// <summary>
      /// Яркость
      /// </summary>
      Brightness = 0x32,
      /// <summary>
      /// Нефелометр больше чем MDV
      /// </summary>
      NephelometerHigherThanMdv = 0x34,
      /// <summary>
      /// Необходима юстировка
      /// </summary>
      NephelometerRequiredAdjustment = 0x38
    }

    /// <summary>
    /// Первый байт
    /// </summary>
    private enum _FirstByte
      : byte
    {
      //для ПЕРВОГО БАЙТА записи в ПК:
      /// <summary>
      /// Чтение или Запись в прибор
      /// </summary>
      WriteKPD = 0x30,
      /// <summary>
      /// Чтение из прибора
      /// </summary>
      ReadKPD = 0x31,
      /// <summary>
      /// Перезагрузка
      /// </summary>
      Reset = 0x3f
    }

    /// <summary>
    /// Второй байт
    /// </summary>
    private enum _SecondByte
      : byte
    {
      // для ВТОРОГО БАЙТА записи в ПК:
      /// <summary>
      /// Запись реальная видимость
      /// </summary>
      WriteKPDReal = 0x30,
      /// <summary>
      /// Запись видимость МОR
      /// </summary>
      WriteKPDMOR = 0x31,
      /// <summary>
      /// Режим чтения КПД
      /// </summary>
      ReadMode = 0x30
    }
    /// <summary>
    /// Command selector for AssemblePackage; ReadNefelometer has no case there, so it yields only
    /// the two-byte header.
    /// </summary>
    public enum SelectedMode
    {
      RealVisibility = 0,
      ReadNefelometer = 1,
      WriteNefelometer = 2,
      Setting = 3
    }


    #endregion Перечисления

    /// <summary>
    /// Статус. Текущий режим определен в <see cref="SetIndicateMode" />
    /// <para>Свойство устанавливается при разборе пакета в <see cref="Readin" />.</para>
    /// </summary>
    public string StatusMessage { get; private set; }

    /// <summary>
    /// Мгновенное значение
    /// <para>Свойство устанавливается при разборе пакета в <see cref="Readin" />.</para>
    /// </summary>
    public string InstantValue { get; private set; }

    /// <summary>
    /// Яркость
    /// <para>Свойство устанавливается при разборе пакета в <see cref="Readin" />.</para>
    /// </summary>
    public string Brightness { get; private set; }

    /// <summary>
    /// Режим работы TransmissometrAt21 = MDV.
    /// <para>Свойство устанавливается при разборе пакета в <see cref="Readin" />.</para>
    /// </summary>
    public bool IsMdvMode { get; private set; }

    /// <summary>
    /// Режим работы TransmissometrAt21 = нефеломентр.
    /// <para>Свойство устанавливается при разборе пакета в <see cref="Readin" />.</para>
    /// </summary>
    public bool IsNephelometerMode { get; private set; }

    /// <summary>
    /// Режим работы TransmissometrAt21 = яркость.
    /// <para>Свойство устанавливается при разборе пакета в <see cref="Readin" />.</para>
    /// </summary>
    public bool IsBrightnessMode { get; private set; }

    /// <summary>
    /// Строковое поле в которое пишутся все значения статуса
    /// <para>Свойство наполняется при разборе пакета в <see cref="Readin" />.</para>
    /// <para>При наполнении производится очистка предыдущей информации.</para>
    /// </summary>
    private StringBuilder _status = new StringBuilder();

    /// <summary>
    /// Ответ прибора о записи
    /// </summary>
    public string answerCalibrate;

    /// <summary>
    /// Интерфейс для доступа к диалоговому окну калибровки датчика
    /// </summary>
    public ICalibrationDialogD6307 CalibrationDialog = null;

    public TransmissometerAt21() { }

    /// <summary>
    /// Сравнивает байты
    /// </summary>
    /// <param name="lhs">Левый операнд</param>
    /// <param name="rhs">Правый операнд</param>
    /// <returns></returns>
    private bool EqByte(byte[] lhs, byte[] rhs)
    {
      for (int i = 0; i < 8; i++) if (lhs[i] != rhs[i]) return false;
      return true;
    }
    /// <summary>
    /// Разбирает пакет и наполняет значения в Измеритель <see cref="Transmissometer" />
    /// </summary>
    /// <param name="packet">Полученые данные с порта</param>
    /// <returns>true - успешный разбор пакета, false - неверный формат пакета</returns>
    public bool Readin(byte[] packet)
    {
      // A null packet throws instead of returning false; only a known-format mismatch is signalled
      // by the return value.
      if (packet == null) throw new ArgumentNullException();

      // Eight-byte packets are calibration replies. Each is matched against the two fixed replies
      // and answerCalibrate is reset first, so an unmatched reply leaves it null.
      if (packet.Length == 8)
      {
        answerCalibrate = null;

        if (EqByte(new byte[8] { 0x30, 0x31, 0x30, 0x4F, 0x4B, 0x30, 0x30, 0x30 }, packet))
          answerCalibrate = "OK: " + Encoding.ASCII.GetString(new byte[8] { 0x30, 0x31, 0x30, 0x4F, 0x4B, 0x30, 0x30, 0x30 });

        else
          if (EqByte(new byte[8] { 0x30, 0x31, 0x30, 0x45, 0x52, 0x52, 0x30, 0x30 }, packet))
            answerCalibrate = "ERROR (0,8 < KPD < 0,12): " + Encoding.ASCII.GetString(new byte[8] { 0x30, 0x31, 0x30, 0x45, 0x52, 0x52, 0x30, 0x30 });

        // When a calibration dialog is attached, the reply is handed to it and parsing stops with
        // false. Without a dialog an eight-byte packet falls through to the length check below and
        // throws.
        if (CalibrationDialog != null)
        {
          CalibrationDialog.MessageAnswerSensorCalibrate();
          return false;
        }
      }

      // A data packet needs at least 13 bytes: index 1 status, index 2 mode, 3..7 instant value,
      // 8..12 brightness, as five ASCII digits each.
      if (packet.Length < 13) throw new ArgumentOutOfRangeException();

      // The status text is rebuilt on every packet, so messages from the previous packet never
      // carry over.
      _status.Clear();

      // Mode text is appended before status text, and SetModeInStringStatus adds a newline only if
      // it wrote something. This order keeps mode messages on the first line.
      SetIndicateMode(packet[2]);
      SetModeInStringStatus(packet[2]);

      SetStatusInStringState(packet[1]);

      byte[] package = new byte[5];

      // One five-byte buffer is reused for both fields; each Array.Copy overwrites it completely
      // before GetInt reads it.
      Array.Copy(packet, 3, package, 0, 5);
      int MVR = GetInt(package);
      this.InstantValue = MVR.ToString();


      Array.Copy(packet, 8, package, 0, 5);
      int luminance = GetInt(package);
      this.Brightness = luminance.ToString();

      // Passes the instant value to the base Transmissometer as a Visibility, in the same units as
      // the packet.
      Readin(new Visibility(MVR));

      return true;
    }

    /// <summary>
    /// Возвращает 32 битное знаковое целое
    /// </summary>
    /// <param name="bytes">Массив значений</param>
    /// <returns>Значение</returns>
    private Int32 GetInt(byte[] bytes)
    {
      // Expects ASCII decimal digits such as "01500" → 1500. Any other byte makes Int32.Parse
      // throw FormatException, and that exception escapes Readin.
      string text = Encoding.ASCII.GetString(bytes);
      Int32 integer = Int32.Parse(text);
      return integer;
    }
    /// <summary>
    /// Устанавливает текущий режим. Режим определяем <see cref="TransmissometerAt21.Mode" />.
    /// </summary>
    /// <param name="packetMode">Режим пришедший с прибора</param>
    private void SetIndicateMode(byte packetMode)
    {
      Mode mode = (Mode)packetMode;
      this.IsMdvMode = mode == Mode.Mdv;
      // The mode byte is read as bit flags over the 0x30 base. 0x33 sets both nephelometer and
      // brightness, while Mdv is true only for exactly 0x30.
      this.IsNephelometerMode = (mode & Mode.Nephelometer) == Mode.Nephelometer;
      this.IsBrightnessMode = (mode & Mode.Brightness) == Mode.Brightness;
    }
    /// <summary>
    /// Устанавливает строковый статус об ошибке по режиму <see cref="TransmissometerAt21.Mode" />.
    /// </summary>
    /// <param name="packetMode">Режим пришедший с прибора</param>
    private void SetModeInStringStatus(byte packetMode)
    {
      Mode mode = (Mode)packetMode;

      // The 0x34 and 0x38 tests also match bytes that carry those bits together with others, so a
      // single byte can add both messages.
      if ((mode & Mode.NephelometerHigherThanMdv) == Mode.NephelometerHigherThanMdv)
      {
        //Подключен нефелометр Данные показаний нефелометра больше, чем данные показаний MDV.
        _status.Append("Подключен нефелометр Данные показаний нефелометра больше, чем данные показаний MDV. ");
      }
      if ((mode & Mode.NephelometerRequiredAdjustment) == Mode.NephelometerRequiredAdjustment)
      {
        //Подключен нефелометр Необходима юстировка. Разница значений КПД нефелометра и МДВ превышает пороговое значение.
        _status.Append("Подключен нефелометр Необходима юстировка. Разница значений КПД нефелометра и МДВ превышает пороговое значение. ");
      }
      if (_status.Length != 0)
      {
        _status.Append('\n'); //продолжение статуса
      }
    }
    /// <summary>
    /// Устанавливает строковый статус об ошибке по состоянию прибора <see cref="TransmissometerAt21.Status" />.
    /// </summary>
    /// <param name="packetStatus">Состояние пришедшее с прибора</param>
    private void SetStatusInStringState(byte packetStatus)
    {
      // The status byte uses the same 0x30-based flags as the mode byte. 0x30 alone adds no text,
      // so StatusMessage then holds only the mode messages, or is empty.
      Status status = (Status)packetStatus;

      if ((status & Status.OpenCover) == Status.OpenCover)
      {
        _status.Append("Вскрыта крышка. ");
      }
      if ((status & Status.RequiredAdjustment) == Status.RequiredAdjustment)
      {
        _status.Append("Необходима юстировка. ");
      }
      if ((status & Status.TurnOnHandleOfProtectiveGlass) == Status.TurnOnHandleOfProtectiveGlass)
      {
        _status.Append("Включена обработка отражения защитного стекла. ");
      }
      if ((status & Status.TurnOnHandleOfTransmissionChannel) == Status.TurnOnHandleOfTransmissionChannel)
      {
        _status.Append("Включена обработка канала пропускания. ");
      }

      // StatusMessage is assigned only here, so it must run after SetModeInStringStatus for the
      // mode text to be included.
      StatusMessage = _status.ToString();
    }

    /// <summary>
    /// Возвращвет значение в массив байт
    /// </summary>
    /// <param name="correction"></param>
    /// <returns></returns>
    private byte[] GetValueInByte(int correction)
    {
      // Formats to five digits with leading zeros, e.g. 42 → "00042". Values above 99999 give more
      // than five bytes, and negatives give a '-' byte.
      string strValue = correction.ToString("00000");
      byte[] byteValue = Encoding.ASCII.GetBytes(strValue);

      return byteValue;
    }

    /// <summary>
    /// Подготавливает пакет для отсылки в прибор. Например для калибровки.
    /// <para>Не предусмотренно чтение яркости RPR</para>
    /// </summary>
    /// <param name="mode">Режим записи или чтения/записи. <see cref="TransmissometerAt21.SelectedMode" />.</param>
    /// <param name="correction">Значение для записи в прибор</param>
    /// <returns>Пакет</returns>
    public byte[] AssemblePackage(SelectedMode mode, int correction = 0)
    {
      // Every command starts with the same two header bytes; the switch then adds the mode byte,
      // the argument byte and five value digits, ten bytes in all.
      List<byte> package = new List<byte>();
      package.AddRange(new byte[2] { 0x30, 0x31 });
      switch (mode)
      {
        case SelectedMode.RealVisibility:
          {
            //mode_indicate Установили код camand_ID SET 00,
            package.Add(0x30); //mode_indicate
            package.Add(0x30); //camand_ID
            package.AddRange(this.GetValueInByte(correction)); //Устанавливаем значение
            break;
          }
        case SelectedMode.WriteNefelometer:
          {
            package.Add(0x31); //mode_indicate
            package.Add(0x30); //camand_ID
            package.AddRange(this.GetValueInByte(correction)); //Устанавливаем значение
            break;
          }
        case SelectedMode.Setting:
          {
            package.Add(0x3F); //mode
            package.Add(0x30); //arg
            package.AddRange(this.GetValueInByte(correction)); //Устанавливаем значение
            break;
          }
      }

      return package.ToArray();
    }
  }
}
