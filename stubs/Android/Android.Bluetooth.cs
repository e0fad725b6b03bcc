// Stands in for Android.Bluetooth (Mono.Android): one paired printer; what its socket receives is
// appended to printer.txt in the phone's storage (HOME) and reported to the device console.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Android.Bluetooth
{
    public class BluetoothAdapter : Java.Lang.Object
    {
        public static BluetoothAdapter DefaultAdapter { get; } = new BluetoothAdapter();

        /// <summary>
        /// Always true here, whatever the radio's state.
        /// </summary>
        public bool IsEnabled => true;

        public ICollection<BluetoothDevice> BondedDevices { get; } = new List<BluetoothDevice> { new BluetoothDevice("Zebra ZQ520") };
    }

    public class BluetoothDevice : Java.Lang.Object
    {
        public BluetoothDevice(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public BluetoothSocket CreateRfcommSocketToServiceRecord(Java.Util.UUID uuid)
        {
            return new BluetoothSocket();
        }

        public BluetoothSocket CreateInsecureRfcommSocketToServiceRecord(Java.Util.UUID uuid)
        {
            return new BluetoothSocket();
        }
    }

    public class BluetoothSocket : Java.Lang.Object
    {
        Stream _salida;

        public bool IsConnected { get; private set; }

        public Stream OutputStream => _salida ??= new SalidaImpresora();

        public void Connect()
        {
            // Always succeeds here; on Android, Connect blocks and throws IOException when the
            // device cannot be reached.
            IsConnected = true;
        }

        public void Close()
        {
            IsConnected = false;
        }
    }

    /// <summary>
    /// Appends every write to DIR/printer.txt and shows its text (NULs dropped) on the console.
    /// </summary>
    class SalidaImpresora : Stream
    {
        static string Archivo => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "printer.txt");

        public override void Write(byte[] buffer, int offset, int count)
        {
            using (var archivo = new FileStream(Archivo, FileMode.Append))
                archivo.Write(buffer, offset, count);
            Dispositivo.Registrar("impresora: " + Encoding.UTF8.GetString(buffer, offset, count).Replace("\0", "").TrimEnd('\r', '\n'));
        }

        public override void Flush() { }
        public override bool CanRead => false;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
    }
}
