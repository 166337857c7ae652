/*
 * Decodes a fixed Base64 constant into bytes, prints them as space-separated decimal values, then
 * re-encodes the bytes and prints the resulting Base64 text.
 */
using System;

namespace ServiceKit.Helpers
{
    public static class ByteHelper
    {
        public static void Main()
        {
            byte[] bytes = Convert.FromBase64String("QUJDMTIz");
            //Convert Byte Array to String    
            Console.WriteLine("Byte Array is: " + String.Join(" ", bytes));
            //Convert Byte Array to Base64 String    
            string base64 = Convert.ToBase64String(bytes);
            Console.WriteLine("The String is: " + base64);
        }
    }
}
