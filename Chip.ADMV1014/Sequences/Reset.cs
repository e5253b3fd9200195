/*
 * Runs a reset and startup sequence over a register transaction layer. DoInvoke first calls Init,
 * which creates seven reusable transaction objects once and binds them to the current Context on
 * every run. The Do helpers then run those shared objects one at a time. The sequence writes Reg0
 * with a Reset/Parity pair for each of four versions, rewrites Reg6 through the raw path, and
 * reads Reg0 back to choose one pair to write again. It ends with fixed startup writes and a full
 * register-map read.
 */
using System.Numerics;
using AnalogDevices.Csa.Evaluation.Chips.Standard;
using AnalogDevices.Csa.Evaluation.Control;
using AnalogDevices.Csa.Evaluation.Devices.Sequences;
using AnalogDevices.Csa.Evaluation.MemoryMap;
using AnalogDevices.Csa.Transactions;

namespace Chip.ADMV1014.Sequences
{
   /// <summary>
   /// Runs as a device sequence under the context name "Reset", with DoInvoke as its entry point.
   /// </summary>
   [ContextName("Reset")]
   public class Reset : DeviceSequenceTransaction
   {
      // Transactions initialized sequence
      #region Transactions
      private WriteRegisterTransaction writeRegister;
      /// <summary>
      /// All transaction fields stay null until Init runs, so no Do helper may be called before
      /// Init.
      /// </summary>
      private ReadBitfieldTransaction readBitfield;
      private ReadRegisterMapTransaction readRegistermap;
      private ReadRegisterTransaction readregister;
      private WriteBitfieldTransaction writeBitfield;
      private RawReadRegisterTransaction rawreadRegister;
      private RawWriteRegisterTransaction rawwriteRegister;

      #endregion Transactions

      // Register Addresses
      private const int Reg0 = 0x0;
      private const int Reg6 = 0x6;
      private const int Reg7 = 0x7;
      private const int RegA = 0xA;
      private const int RegB = 0xB;
      private const int Reg3 = 0x3;

      // Default Register Values
      private const int Reg0DefaultReset_Version0 = 0x4090;
      private const int Reg0DefaultReset_Version1 = 0x4091;
      private const int Reg0DefaultParity_Version0 = 0x8090;
      private const int Reg0DefaultParity_Version1 = 0x8091;
      private const int Reg0DefaultReset_Version2 = 0x4092;
      private const int Reg0DefaultParity_Version2 = 0x8091;
      private const int Reg0DefaultReset_Version3 = 0x4093;
      private const int Reg0DefaultParity_Version3 = 0x8093;
      private const int Reg6LNACurrent_NO_OSC = 0x55d5;
      private const int MixerStartup = 0xd808;
      private const int Reg11MaxGain = 0x727c;
      private const int RegAStartup = 0x2391;
      private const int Reg3PowerDownAGC = 0x3157;

      /// <summary>
      /// Calls run strictly in order, each through TransactionManager, so each write has been
      /// executed before the next one starts.
      /// </summary>
      protected override void DoInvoke()
      {
         // Initialize Transactions
         Init();
         
          
         //Write Version 0
         DoWriteRegister(Reg0, Reg0DefaultReset_Version0);
         // For every version, the Reset value is written before its Parity value, and all four
         // versions go in the order 0 to 3.
         DoWriteRegister(Reg0, Reg0DefaultParity_Version0);
         
         //Write Version 1
         DoWriteRegister(Reg0, Reg0DefaultReset_Version1);
         DoWriteRegister(Reg0, Reg0DefaultParity_Version1);
         
         //Write Version 2
         DoWriteRegister(Reg0, Reg0DefaultReset_Version2);
         DoWriteRegister(Reg0, Reg0DefaultParity_Version1);
         
         //Write Version 3
         DoWriteRegister(Reg0, Reg0DefaultReset_Version3);
         DoWriteRegister(Reg0, Reg0DefaultParity_Version3);
         
        
         // Reg6 is raw-read and then raw-written through the raw transactions, bypassing the
         // register-map write path.
         DoRawRead(Reg6);
         DoRawWrite(Reg6, Reg6LNACurrent_NO_OSC);
         
         // The readback is compared with the Parity values; for example, a read of 0x8091 takes
         // the second branch, which writes 0x4091 then 0x8091 and repeats the Reg6 raw write.
         var version = DoReadRegister(Reg0);
         if (version == Reg0DefaultParity_Version0)
         {
             DoWriteRegister(Reg0, Reg0DefaultReset_Version0);
             DoWriteRegister(Reg0, Reg0DefaultParity_Version0);
             DoRawWrite(Reg6, Reg6LNACurrent_NO_OSC);
         }
         else if (version == Reg0DefaultParity_Version1)
         {
             DoWriteRegister(Reg0, Reg0DefaultReset_Version1);
             DoWriteRegister(Reg0, Reg0DefaultParity_Version1);
             DoRawWrite(Reg6, Reg6LNACurrent_NO_OSC);
         }
         else if (version == 0x8092)
         {
             // Unlike the first two branches, this branch and the last do not repeat the Reg6 raw
             // write; if no branch matches, Reg0 is not rewritten at all.
             DoWriteRegister(Reg0, Reg0DefaultReset_Version2);
             DoWriteRegister(Reg0, Reg0DefaultParity_Version1);
         }
         else if (version == Reg0DefaultParity_Version3)
         {
             DoWriteRegister(Reg0, Reg0DefaultReset_Version3);
             DoWriteRegister(Reg0, Reg0DefaultParity_Version3);
         }
         
         // These startup writes run whether or not the version readback matched a branch.
         DoWriteRegister(Reg7, MixerStartup);
         DoWriteRegister(RegA,RegAStartup);
         // RegB is address 11 in decimal, which matches the number in the value's name.
         DoWriteRegister(RegB, Reg11MaxGain);
         DoWriteRegister(Reg3, Reg3PowerDownAGC);
         
         // Read all registers (demo - so that register values are updated and read in the EVAL-CED1Z GUI)
         TransactionManager.ExecuteTransaction(readRegistermap);
      }
      
      #region Private Functions

      /// <summary>
      /// Only writeRegister is null-checked, and it gates the creation of all seven transactions
      /// together; later runs reuse the same objects.
      /// </summary>
      private void Init()
      {
         if (writeRegister == null)
         {
            writeRegister = TransactionManager.TransactionBroker.Create<WriteRegisterTransaction>();
            readBitfield = TransactionManager.TransactionBroker.Create<ReadBitfieldTransaction>();
            readRegistermap = TransactionManager.TransactionBroker.Create<ReadRegisterMapTransaction>();
            readregister = TransactionManager.TransactionBroker.Create<ReadRegisterTransaction>();
            writeBitfield = TransactionManager.TransactionBroker.Create<WriteBitfieldTransaction>();
            rawwriteRegister = TransactionManager.TransactionBroker.Create<RawWriteRegisterTransaction>();
            rawreadRegister = TransactionManager.TransactionBroker.Create<RawReadRegisterTransaction>();
         }

         // Context is reassigned on every call so that reused transactions act on the context of
         // the current invocation.
         writeRegister.Context = Context;
         readBitfield.Context = Context;
         readRegistermap.Context = Context;
         readregister.Context = Context;
         writeBitfield.Context = Context;
         rawreadRegister.Context = Context;
         rawwriteRegister.Context = Context;
      }

      /// <summary>
      /// Sets fields on the single shared write transaction before executing it, so only one write
      /// can be pending at a time.
      /// </summary>
      private void DoWriteRegister(int address, BigInteger data)
      {
         writeRegister.Address = address;
         writeRegister.Data = data;
         TransactionManager.ExecuteTransaction(writeRegister);
      }

      private void DoRawWrite(int address, BigInteger data)
      {
         rawwriteRegister.Address = address;
         rawwriteRegister.Data = data;
         TransactionManager.ExecuteTransaction(rawwriteRegister);
      }

      private void DoWriteBitfield(string bitfieldname, BigInteger data)
      {
         writeBitfield.BitfieldName = bitfieldname;
         writeBitfield.Data = data;
         TransactionManager.ExecuteTransaction(writeBitfield);
      }

      private BigInteger DoReadBitfield(string bitfieldname)
      {
         readBitfield.BitfieldName = bitfieldname;
         TransactionManager.ExecuteTransaction(readBitfield);
         return readBitfield.Result;
      }

      private BigInteger DoReadRegister(int address)
      {
         readregister.Address = address;
         TransactionManager.ExecuteTransaction(readregister);
         // Result is read from the shared object right after execution; the next DoReadRegister
         // call overwrites it.
         return readregister.Result;
      }
      private BigInteger DoRawRead(int address)
      {
         rawreadRegister.Address = address;
         TransactionManager.ExecuteTransaction(rawreadRegister);
         return rawreadRegister.Result;
      }
      #endregion Private Functions
   }
}
