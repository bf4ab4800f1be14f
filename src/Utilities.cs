/*
 * Collects static helpers: string-to-number conversion, a recursive folder listing, SysEx text
 * checking and hex-to-byte conversion, and senders that build controller messages for an output
 * port. The senders pack each message themselves and hand it to MidiOutDevice.SendCCMsg, ignoring
 * its result. GetMidiDevices asks MidiDeviceAbstract for the system ports and copies their names
 * into caller-owned lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace MidiControl
{
    static class Utilities
    {
        public const string AppVersion = "1.0";
        public const string AppVersionDate = "September 2026";

        // Class methods that are uses by anyone
        public static String nullString(String S)
        {
            return S;
        }

        /// <summary>
        /// Returns 0 for any text Convert.ToInt32 rejects, including out-of-range numbers, so a 0
        /// result cannot be told apart from a failed parse.
        /// </summary>
        public static int zeroString(String S)
        {
            try
            {
                return Convert.ToInt32(S);

            }
            catch
            {
                return 0;
            }
        }

        public static String findObjectPath(String basePathString, String fileName)
        {
            DirectoryInfo rootDir = new DirectoryInfo(basePathString);

            WalkDirectoryTree(rootDir);

            return "xxx";
        }

        /// <summary>
        /// Prints every file path below root, depth first; if a folder's files cannot be read, its
        /// subfolders are not visited either.
        /// </summary>
        public static void WalkDirectoryTree(System.IO.DirectoryInfo root)
        {
            System.IO.FileInfo[] files = null;
            System.IO.DirectoryInfo[] subDirs = null;

            // First, process all the files directly under this folder
            try
            {
                files = root.GetFiles("*.*");
            }
            // This is thrown if even one of the files requires permissions greater
            // than the application provides.
            catch (UnauthorizedAccessException e)
            {
                // This code just writes out the message and continues to recurse.
                Console.WriteLine(e.Message);
            }

            catch (System.IO.DirectoryNotFoundException e)
            {
                Console.WriteLine(e.Message);
            }

            if (files != null)
            {
                foreach (System.IO.FileInfo fi in files)
                {
                    Console.WriteLine(fi.FullName);
                }

                // Now find all the subdirectories under this directory.
                subDirs = root.GetDirectories();

                foreach (System.IO.DirectoryInfo dirInfo in subDirs)
                {
                    // Recursive call for each subdirectory.
                    WalkDirectoryTree(dirInfo);
                }
            }
        }

        public static string sysExParse = "";

        /// <summary>
        /// Accepts only text that begins F0, ends F7, has even length and holds uppercase hex pairs
        /// in between; for F04110F7 it returns true and sets sysExParse to SysEx parsed =
        /// F0-41-10-F7.
        /// </summary>
        public static bool sysExParseString(String s)
        {
            sysExParse = "";

            if (s[0] != 'F') return false;
            if (s[1] != '0') return false;
            if (s[s.Length - 2] != 'F') return false;
            if (s[s.Length - 1] != '7') return false;

            int k;

            // An even length keeps each pair whole, so s[k + 1] always falls before the closing
            // F7.
            if ((s.Length % 2) > 0) return false;

            for (k = 2; k < s.Length - 2; k += 2)
            {
                char u = s[k];
                if (!validHexChar(u)) return false;

                char v = s[k + 1];
                if (!validHexChar(v)) return false;
                String ss = s.Substring(k, 2);
                sysExParse = sysExParse + "-" + ss;
            }

            sysExParse = "SysEx parsed = F0" + sysExParse + "-F7";
            return true;
        }

        /// <summary>
        /// Expects an even-length hex string with no separators and converts each pair: F04110F7
        /// becomes F0, 41, 10, F7; lowercase digits are accepted here.
        /// </summary>
        public static byte[] ToByteArray(string HexString)
        {
            int l = HexString.Length;
            byte[] newStatus = new byte[l / 2];

            for (int i = 0; i < l; i += 2)
            {
                newStatus[i / 2] = Convert.ToByte(HexString.Substring(i, 2), 16);
            }

            return newStatus;
        }

        /// <summary>
        /// Only 0 to 9 and uppercase A to F pass; lowercase letters are rejected.
        /// </summary>
        public static bool validHexChar(Char c)
        {
            switch (c)
            {
                case '0':
                    break;
                case '1':
                    break;
                case '2':
                    break;
                case '3':
                    break;
                case '4':
                    break;
                case '5':
                    break;
                case '6':
                    break;
                case '7':
                    break;
                case '8':
                    break;
                case '9':
                    break;
                case 'A':
                    break;
                case 'B':
                    break;
                case 'C':
                    break;
                case 'D':
                    break;
                case 'E':
                    break;
                case 'F':
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Masks value and controller to 7 bits and channel to 4 bits before packing, so
        /// out-of-range input wraps instead of spilling into the status byte; channel 0, controller
        /// 123, value 0 gives 0x007BB0. A null port makes it a no-op.
        /// </summary>
        public static void sendIntegra7ControlChange(MidiOutDevice mod, uint channel, uint cc, uint value = 0)
        {
            //----------------------------------------------------------------------
            if (mod == null)
                return;
            
            
            uint midiMsg = (value & 0x7F) << 16 |
                           (cc    & 0x7F) << 8  |
                           (0xB0          + (channel & 0x0F));
            mod.SendCCMsg(midiMsg);
        }

        /// <summary>
        /// Sends Hold 0 and All Notes Off on each of the 16 channels, sleeping 2 ms after each
        /// channel, so it blocks for at least about 32 ms.
        /// </summary>
        public static void sendIntegra7AllNotesOff(MidiOutDevice mod)
        {
            if (mod == null)
                return;

            //----------------------------------------------------------------------
            for (uint midiChannel = 0; midiChannel < 16; midiChannel++)
            {
                // CC 64 = Hold 0
                sendIntegra7ControlChange(mod, midiChannel, 64, 0);
                // CC 123 = All Notes Off
                sendIntegra7ControlChange(mod, midiChannel, 123, 0);
                System.Threading.Thread.Sleep(2);
            }
        }

        /// <summary>
        /// Same loop as sendIntegra7AllNotesOff with All Sound Off added before All Notes Off,
        /// which also cuts sounds still in their release.
        /// </summary>
        public static void sendIntegra7Panic(MidiOutDevice mod)
        {
            if (mod == null)
                return;

            //----------------------------------------------------------------------
            for (uint midiChannel = 0; midiChannel < 16; midiChannel++)
            {
                // CC 64 = Hold 0
                sendIntegra7ControlChange(mod, midiChannel, 64, 0);
                // CC 120 = All Sound Off, CC 123 = All Notes Off
                sendIntegra7ControlChange(mod, midiChannel, 120, 0);
                sendIntegra7ControlChange(mod, midiChannel, 123, 0);
                System.Threading.Thread.Sleep(2);
            }
        }
        /// <summary>
        /// Sends controller 0 with the MSB and then controller 32 with the LSB, unmasked; on
        /// channel 0 with MSB 87 and LSB 64 the words are 0x5700B0 and 0x4020B0. Under MIDI the
        /// bank takes effect at the next program change, which this method does not send.
        /// </summary>
        public static void sendIntegra7BankSelect(MidiOutDevice mod, uint channel, uint ccMSB, uint ccLSB)
        {
            //bankSelect(CC0)
            uint d1 = 0x00;
            uint d2 = ccMSB << 16;
            d2 += d1 << 8;
            d2 += 0xb0 + channel;
            mod.SendCCMsg(d2);

            //bankSelect(CC32)
            d1 = 0x20;
            d2 = ccLSB << 16;
            d2 += d1 << 8;
            d2 += 0xb0 + channel;
            mod.SendCCMsg(d2);
       }


        /// <summary>
        /// Clears both lists and refills them with port names in the order ConfigMidiDevices
        /// returns the devices; MidiInDevice indexes the input list by its device id, so those
        /// positions must match the ids.
        /// </summary>
        public static void GetMidiDevices(List<String> midiInDevices, List<String> midiOutDevices)
        {
            ArrayList midiSystemInDevices = new ArrayList();
            ArrayList midiSystemOutDevices = new ArrayList();
            // The loops below cast each element to MidiInDevice or MidiOutDevice, so these lists
            // must hold only those types.
            MidiDeviceAbstract.ConfigMidiDevices(midiSystemInDevices, midiSystemOutDevices);

            midiInDevices.Clear();
            foreach (MidiInDevice mi in midiSystemInDevices) midiInDevices.Add(mi.deviceName);
            midiOutDevices.Clear();    
            foreach (MidiOutDevice mo in midiSystemOutDevices) midiOutDevices.Add(mo.deviceName);
        }

    }
}
