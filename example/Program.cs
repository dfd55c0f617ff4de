/*
 * Prints what ReadCardId returns for the port named in the first argument, then every entry of the
 * hashtable it fills. Any exception, including a missing argument, is caught and only its message
 * is printed.
 */
using System;
using System.Collections;

namespace IdShengSi.Example
{
    class Program
    {
        // Reads the card on the reader at the port given as the one argument and prints it.
        static void Main(string[] args)
        {
            try
            {
                Hashtable ht;
                Console.WriteLine(new IdShengSi.IDInterfaceInvoke().ReadCardId(args[0], out ht));
                foreach (DictionaryEntry entry in ht)
                {
                    if (entry.Key.Equals("Photo"))
                    {
                        byte[] photo = (byte[])entry.Value;
                        // Printing a byte array directly would show only its type name, so the
                        // photo appears as its length; null means the card had no photo.
                        Console.WriteLine("Photo: " + (photo == null ? "none" : photo.Length + " bytes"));
                    }
                    else
                    {
                        Console.WriteLine(entry.Key + ": " + entry.Value);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }
    }
}
