/*
 * Turns any object into a byte array by running BinaryFormatter into an in-memory stream.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public class ByteTool
{
    public static byte[] Object2Bytes(object obj)
    {
        byte[] buff;
        using (MemoryStream ms = new MemoryStream())
        {
            IFormatter iFormatter = new BinaryFormatter();
            iFormatter.Serialize(ms, obj);
            // ToArray copies the written bytes out before the using block disposes the stream.
            buff = ms.ToArray();
        }
        return buff;
    }
}
