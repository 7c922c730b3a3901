using System;
using System.IO;
using CYVENIA.Meteo.Service;

namespace CYVENIA.Meteo
{
    /// <summary>Предоставляет методы для записи данных метеорологических приборов в файл.</summary>
    public sealed class DataRecorder
    {
        /// <summary>
        /// Stays as given until Rename; the folder is created only on the first Record.
        /// </summary>
        private string path;

        /// <summary>Получает путь к папке, где расположены записанные файлы.</summary>
        public string Path { get { return path; } }

        /// <summary>Получает путь к временной папке.</summary>
        public string TempPath { get { return temppath; } }

        private string temppath = "";

        /// <summary>Инициализирует новый экземпляр DataRecorder.</summary>
        /// <param name="path">Путь к папке, куда будут писатьсяфайлы.</param>
        public DataRecorder(string path)
        {
            this.path = path;
        }

        /// <summary>Устанавливает путь к временной папке.</summary>
        /// <param name="path">Путь к временной папке, куда будут писаться файлы.</param>
        public void SetTempPath(string path)
        {
            temppath = path;
        }

        /// <summary>Инициализирует новый экземпляр DataRecorder.</summary>
        /// <param name="entry">Путь к папке, в которой находится папка для записи файлов.</param>
        /// <param name="path">Путь к папке, куда будет писаться файлы.</param>
        public DataRecorder(string entry, string path)
        {
            // Joins entry and path into one folder path; nothing is created on disk here.
            this.path = System.IO.Path.Combine(entry, path);
        }

        /// <summary>Переименовывает путь к папке назначения файлов на указанный.</summary>
        /// <param name="newDirName">Полный путь к папке для записей файлов.</param>
        public void Rename(string newDirName)
        {
            // The folder is moved only if it exists. Otherwise only the stored path changes, and
            // the next Record creates the new folder. Directory.Move throws if newDirName already
            // exists.
            if(Directory.Exists(path))
            {
                Directory.Move(path, newDirName);
            }
            path = newDirName;
        }

        /// <summary>Записывает данные указанного прибора в файл.</summary>
        /// <param name="iInstrument">Прибор, данные которого следует записать.</param>
        public void Record(IInstrument iInstrument)
        {
            if(iInstrument == null) throw new ArgumentNullException("Instrument");
            InstrimentInfo instrimInfo = new InstrimentInfo();
            iInstrument.GetInstrumentData(instrimInfo);
            // The file name uses the local clock at call time.
            Record(instrimInfo, DateTime.Now);
        }

        public void Record(IInstrument iInstrument, DateTime truTime)
        {
            if(iInstrument == null) throw new ArgumentNullException("Instrument");
            // The same truTime stamps the info and picks the file name, so the line lands in the
            // file for the day of its own timestamp.
            InstrimentInfo instrimInfo = new InstrimentInfo(truTime);
            iInstrument.GetInstrumentData(instrimInfo);
            Record(instrimInfo, truTime);
        }

        /// <summary>Записывает указанную информацию в файл.</summary>
        /// <param name="info">Записываемая информация.</param>
        public void Record(InstrimentInfo info, DateTime myTime)
        {
            //Текущий путь к папке директории.
            string currentPath = path;

            //Если текущая папка не существует, создаём её.
            if(!Directory.Exists(currentPath))
            {
                // CreateDirectory also creates any missing parent folders.
                Directory.CreateDirectory(currentPath);
            }

            //Получаем текущую дату для имя файла записей.
            string fileName = System.IO.Path.Combine(currentPath, myTime.ToString("yyyy-MM-dd") + ".YML");

            //Записываем данные в файл.
            using(StreamWriter writer = new StreamWriter(fileName, true))
            {
                // Opens in append mode, writes one line and closes, so lines add up in one
                // yyyy-MM-dd.YML file per calendar day.
                writer.WriteLine(info.Line);
            }
        }

        public void RecordTemp(IInstrument iInstrument, DateTime truTime, string temp_path)
        {
            if(iInstrument == null) throw new ArgumentNullException("Instrument");
            InstrimentInfo instrimInfo = new InstrimentInfo(truTime);
            iInstrument.GetInstrumentData(instrimInfo);
            RecordTemp(instrimInfo, truTime, temp_path);
        }

        /// <summary>
        /// An empty temp_path falls back to the main path. temp_path must not be null, because
        /// Length is read first.
        /// </summary>
        private void RecordTemp(InstrimentInfo info, DateTime myTime, string temp_path)
        {
            //Текущий путь к папке директории.
            string currentPath = temp_path.Length > 0 ? temp_path : path;

            //Если текущая папка не существует, создаём её.
            if(!Directory.Exists(currentPath))
            {
                Directory.CreateDirectory(currentPath);
            }

            //Получаем текущую дату для имя файла записей.
            string fileName = System.IO.Path.Combine(currentPath, myTime.ToString("yyyy-MM-dd") + ".YML");

            //Записываем данные в файл.
            using(StreamWriter writer = new StreamWriter(fileName, true))
            {
                writer.WriteLine(info.Line);
            }
        }
    }
}
