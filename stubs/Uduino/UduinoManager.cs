// Small replacement for the Uduino plug-in: the board is a pair of text streams, read a line a frame.
using System.IO;
using UnityEngine;

namespace Uduino
{
    public delegate void DataReceivedEvent(string data, UduinoDevice device);

    public delegate void BoardEvent(UduinoDevice device);

    public class UduinoDevice
    {
        private readonly TextReader input;
        private readonly TextWriter output;

        public UduinoDevice(TextReader input, TextWriter output)
        {
            this.input = input;
            this.output = output;
        }

        internal string ReadLine() => input.ReadLine();

        internal void WriteLine(string message)
        {
            output.WriteLine(message);
            output.Flush();
        }
    }

    public class UduinoManager : MonoBehaviour
    {
        public UduinoDevice board;

        public static UduinoManager Instance { get; private set; }

        public event DataReceivedEvent OnDataReceived;

        public event BoardEvent OnBoardConnected;

        public event BoardEvent OnBoardDisconnected;

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            if (board != null)
                OnBoardConnected?.Invoke(board);
        }

        private void Update()
        {
            if (board == null)
                return;

            string line = board.ReadLine();

            if (line == null)
            {
                UduinoDevice gone = board;
                board = null;
                OnBoardDisconnected?.Invoke(gone);
                return;
            }

            OnDataReceived?.Invoke(line, board);
        }

        public void sendCommand(string command)
        {
            board?.WriteLine(command);
        }
    }
}
