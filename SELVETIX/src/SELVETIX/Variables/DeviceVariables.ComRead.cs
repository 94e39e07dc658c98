/*
 * Answers one read request, addressed by a six-character ID, with a text reply that always ends in
 * ";". The ID is split into three two-character hexadecimal pairs (b1, b2, b3). When b1 is zero,
 * b3 picks a device-wide setting, a collection count or a block of pen readings. When b1 is not
 * zero, the current ParSection value picks the collection that b1 indexes from 1: Periferals, Pen,
 * Event, Screen, the user list or Report. b2 then picks a sub-item and b3 a field. Numbers are
 * written as text by oCOM.HexToStr from their raw bytes, and any bad ID, missing item, disallowed
 * field or exception gives "$3;".
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

using System.Net.Sockets;
namespace SELVETIX.Variables

{
	public partial class DeviceVariables : SELVETIX.Variables.NamesClass
		{ 
		  /// <summary>
		  /// Returns the requested value as text followed by ";", or "$3;" on any failure.
		  /// Single-byte fields are sent as one byte through HexToStr. Measured values and
		  /// durations are sent as the four raw bytes of a float. Names, formulas and version text
		  /// are returned unchanged. Example: with ParSection 1, ID "020103" parses to b1=2, b2=1,
		  /// b3=3. It selects Pen[1], whose second pair "01" has a nonzero low digit, so it reads
		  /// Trend[0] field 3 (Type).
		  /// </summary>
		  public unsafe string ComReadPar(string ID)
             {
	             // s1..s3 keep the text of each pair. s2 is needed again in the pen section, where
	             // the position of its '0' digit decides between Ust and Trend.
	             string s1;
	             string s2;
	             string s3;
	             // S builds the multi-pen block replies. S1 and S2 receive HexToStr text, for the
	             // state byte and the float value.
	             string S = "";
	             string S1 = "";
	             string S2 = "";
	             // b1..b3 are the parsed ID bytes. Their addresses go to StrToHex, so they must be
	             // locals that can be pointed to.
	             byte b1;
	             byte b2;
	             byte b3;
	             // b is scratch storage whose address is handed to HexToStr. Every single-byte
	             // value is copied here first so that a byte pointer can be taken.
	             byte b =0;
	             // fl holds a value narrowed to single precision. Its address, cast to byte*, lets
	             // HexToStr encode the four bytes of the float.
	             float fl = 0;
	             // i holds int-valued fields, of which only the first two bytes of storage are
	             // encoded (length 2).
	             int i = 0;

	             // Each of these holds the item fetched from a collection. Most are fetched under
	             // that collection's lock, and all are read after the lock is released.
	             PeriferalsClass Periferal;
	             PeriferalsClass.Channal_class Channals;
	             PenClass Pens;
	             PenClass.UstClass Ust;
	             PenClass.TrendClass Trend;
	             EventClass Events;
	             ReportClass reports;
	             ScreenClass Screens;
	             Identify_User_class.UserClass Users;
	             
	             // The whole parse and lookup runs in one try block. A null ID, a failed cast, an
	             // index out of range or any other exception falls to the catch and becomes "$3;".
	             try 
                     {
                         // Exactly three pairs are required. For example, "0001" or "0000010" is
                         // rejected before parsing.
                         if (ID.Length != 6) return "$3;";
	                     s1 = ID.Substring(0, 2);
		                 // StrToHex converts the two-character pair into the byte at b1 and
		                 // reports false when it cannot. A pair like "0G" therefore ends the
		                 // request with "$3;".
		                 if (oCOM.StrToHex(&b1, s1, 2, 1) != true)  return "$3;";
		                 s2 = ID.Substring(2, 2);
		                 if (oCOM.StrToHex(&b2, s2, 2, 1) != true)  return "$3;";
		                 s3 = ID.Substring(4, 2);
		                 if (oCOM.StrToHex(&b3, s3, 2, 1) != true)  return "$3;";
		
		                 // A zero first pair addresses the device itself. The second pair must
		                 // then also be zero, and the third pair chooses the parameter.
		                 if (b1 == 0)
		                     {
		                      // Device-level reads reserve b2. An ID such as "000501" is refused
		                      // even though 01 is a valid b3.
		                      if (b2 != 0) return "$3;";
			                  switch (b3)
			                     {
			                      // Reports ParSection, the value that decides which collection a
			                      // nonzero b1 indexes in the else branch below. Reading "000000"
			                      // therefore shows how later IDs will be interpreted.
			                      case 0x00:
			                          b = this.ParSection;
			                          oCOM.HexToStr(&b, ref S1, 1);
			                          return S1 + ";";
                                  
			                      case 0x01:
			                          // Text values such as Name are returned as they are, not
			                          // hex-encoded. A ';' inside the text would therefore be
			                          // indistinguishable from the terminator.
			                          return this.Name + ";";
                                  
			                      case 0x02:
			                          b = this.ExtDevEn;
			                          oCOM.HexToStr(&b, ref S1, 1);
			                          return S1 + ";";

			                      case 0x03:
			                          // Now_Time is read once into now1, so all six fields come
			                          // from the same moment even if the property changes between
			                          // reads.
			                          DateTime now1 = this.Now_Time;
			                          // The year is sent as an offset from 2000 so that it fits in
			                          // one byte. The six one-byte fields are concatenated in the
			                          // order year, month, day, hour, minute, second, with no
			                          // separators.
			                          b = (byte) (now1.Year - 2000);
			                          oCOM.HexToStr(&b, ref S1, 1);
			                          S2 = S1;
			                          b = (byte) now1.Month;
			                          oCOM.HexToStr(&b, ref S1, 1);
			                          S2 = S2 + S1;
			                          b = (byte) now1.Day;
			                          oCOM.HexToStr(&b, ref S1, 1);
			                          S2 = S2 + S1;
			                          b = (byte) now1.Hour;
			                          oCOM.HexToStr(&b, ref S1, 1);
			                          S2 = S2 + S1;
			                          b = (byte) now1.Minute;
			                          oCOM.HexToStr(&b, ref S1, 1);
			                          S2 = S2 + S1;
			                          b = (byte) now1.Second;
			                          oCOM.HexToStr(&b, ref S1, 1);
			                          S2 = S2 + S1;
			                          return S2 + ";";

			                      case 0x04:
			                          b = this.ScrSaveOnEvent;
			                          oCOM.HexToStr(&b, ref S1, 1);
			                          return S1 + ";";
                                  
			                      case 0x05:
			                          b = this.ScrSaveOnTime;
			                          oCOM.HexToStr(&b, ref S1, 1);
			                          return S1 + ";";
                                  
			                      case 0x06:
			                          b = this.WaitTime;
			                          oCOM.HexToStr(&b, ref S1, 1);
			                          return S1 + ";";
                                  
			                      case 0x07:
			                          b = this.DataConstSave;
			                          oCOM.HexToStr(&b, ref S1, 1);
			                          return S1 + ";";
                                  
			                      case 0x08:
			                          b = this.DataButtonSave;
			                          oCOM.HexToStr(&b, ref S1, 1);
			                          return S1 + ";";
                                  
			                      case 0x09:
			                          b = this.DataAlarmSave;
			                          oCOM.HexToStr(&b, ref S1, 1);
			                          return S1 + ";";
                                  
			                      case 0x0A:
			                          b = this.DataTimeSave;
			                          oCOM.HexToStr(&b, ref S1, 1);
			                          return S1 + ";";
                                  
			                      case 0x0B:
			                          // TimeSpan durations are sent as total seconds narrowed to
			                          // float. For example, 90 minutes becomes 5400.0f, whose four
			                          // raw bytes are then encoded.
			                          fl = (float) this.onTime.TotalSeconds;
			                          oCOM.HexToStr((byte*) &fl, ref S1, 4);
			                          return S1 + ";";
                                  
			                      case 0x0C:
			                          // Same four-byte float encoding as onTime, for the off
			                          // duration.
			                          fl = (float) this.offTime.TotalSeconds;
			                          oCOM.HexToStr((byte*) &fl, ref S1, 4);
			                          return S1 + ";";
                                  
			                      case 0x0D:
			                          // The fields ending in F (DataAlarmSaveF, DataTimeSaveF and
			                          // the durations after them) are read exactly like their
			                          // counterparts without F.
			                          b = this.DataAlarmSaveF;
			                          oCOM.HexToStr(&b, ref S1, 1);
			                          return S1 + ";";
                                  
			                      case 0x0E:
			                          b = this.DataAlarmSaveMode;
			                          oCOM.HexToStr(&b, ref S1, 1);
			                          return S1 + ";";
                                  
			                      case 0x0F:
			                          b = this.DataTimeSaveF;
			                          oCOM.HexToStr(&b, ref S1, 1);
			                          return S1 + ";";
                                  
			                      case 0x10:
			                          // onTimeF, offTimeF, PredTimeF and PostTimeF each go through
			                          // the same TotalSeconds-to-float path as onTime.
			                          fl = (float) this.onTimeF.TotalSeconds;
			                          oCOM.HexToStr((byte*) &fl, ref S1, 4);
			                          return S1 + ";";
                                  
			                      case 0x11:
			                          fl = (float) this.offTimeF.TotalSeconds;
			                          oCOM.HexToStr((byte*) &fl, ref S1, 4);
			                          return S1 + ";";
                                  
			                      case 0x12:
			                          fl = (float) this.PredTimeF.TotalSeconds;
			                          oCOM.HexToStr((byte*) &fl, ref S1, 4);
			                          return S1 + ";";
                                  
			                      case 0x13:
			                          fl = (float) this.PostTimeF.TotalSeconds;
			                          oCOM.HexToStr((byte*) &fl, ref S1, 4);
			                          return S1 + ";";
                                  
			                      case 0x14:
			                          // The last single-byte setting before the gap. Codes 0x15 to
			                          // 0x2F fall to the default and return "$3;".
			                          b = this.ScreenScroll;
			                          oCOM.HexToStr(&b, ref S1, 1);
			                          return S1 + ";";
                                  
			                      case 0x30:
                                      // The boolean LowMemory is sent as byte 1 or 0, because
                                      // HexToStr works on bytes.
                                      if (this.LowMemory)
			                              b = 1;
			                          else
			                              b = 0;
			                              
			                          oCOM.HexToStr(&b, ref S1, 1);
			                          return S1 + ";";
                                  
			                      case 0x33:
			                          // Collection counts are narrowed to one byte before
			                          // encoding, so this reply is always a single byte.
			                          b = (byte) this.Periferals.Count;
			                          oCOM.HexToStr(&b, ref S1, 1);
			                          return S1 + ";";
                                  
			                      case 0x44:
			                          b = (byte) this.Pen.Count;
			                          oCOM.HexToStr(&b, ref S1, 1);
			                          return S1 + ";";
                                  
			                      case 0x55:
			                          b = (byte) this.Event.Count;
			                          oCOM.HexToStr(&b, ref S1, 1);
			                          return S1 + ";";
                                  
			                      case 0x66:
			                          b = (byte) this.Screen.Count;
			                          oCOM.HexToStr(&b, ref S1, 1);
			                          return S1 + ";";
                                  
			                      case 0x77:
			                          // The user count comes from the shared MainForm instance
			                          // rather than from this object, and the same list is indexed
			                          // later when ParSection is 4.
			                          b = (byte) MainForm.MForm.AccessC.User.Count;
			                          oCOM.HexToStr(&b, ref S1, 1);
			                          return S1 + ";";
                                  
			                      case 0x88:
			                          b = (byte) this.Report.Count;
			                          oCOM.HexToStr(&b, ref S1, 1);
			                          return S1 + ";";
                                  
			                      case 0xC6:
			                          // ReleaseVersion and ZavNumber are returned as text, like
			                          // names.
			                          return MainForm.ReleaseVersion + ";";
                                  
			                      case 0xC7:
			                          return this.ZavNumber + ";";
                                  
			                      // Codes F0 to F7 each return a block of twelve pens: F0 covers
			                      // Pen[0..11], F1 covers Pen[12..23], and so on up to F7, which
			                      // covers Pen[84..95]. Each pen contributes its State byte
			                      // followed by the float pValue, with no separators.
			                      case 0xF0:
			                          S = "";
			                          // The loop always visits twelve slots, so a successful reply
			                          // always has twelve entries plus the ";".
			                          for (int ii = 0; ii < 12; ii = ii + 1)
				                          {
					                       // Pens that exist are encoded from their State and
					                       // pValue. Slots past the end of Pen are padded instead,
					                       // so the reply keeps a fixed layout.
					                       if (ii < this.Pen.Count)
						                      {
							                       b = ((PenClass) this.Pen[ii]).State;
							                       fl = (float) ((PenClass) this.Pen[ii]).pValue;
							                       oCOM.HexToStr(&b, ref S1, 1);
							                       oCOM.HexToStr((byte*) &fl, ref S2, 4);
							                       S = S + S1 + S2;
							                  }
					                       else
						                      {
							                       // When not even the first pen of the block exists,
							                       // the whole block is refused. S becomes "$3" and the
							                       // return adds the ";".
							                       if (ii == 0) {S = "$3";break;}
							                       // Ten zero characters stand in for a missing pen's
							                       // state and value, so later entries keep their
							                       // position.
							                       S = S + "0000000000";
							                  }
					                  }
			                          return S + ";";

			                      // Second block, starting at pen index 12. Example: with
			                      // Pen.Count = 14, slots 12 and 13 are encoded and slots 14..23
			                      // get ten zeros each. With Pen.Count = 12, slot 12 hits the
			                      // first-slot check and the reply is "$3;".
			                      case 0xF1:
			                          S = "";
			                          for (int ii = 12; ii < 24; ii = ii + 1)
				                          {
					                          if (ii < this.Pen.Count)
						                         {
							                         b = ((PenClass) this.Pen[ii]).State;
							                         fl = (float) ((PenClass) this.Pen[ii]).pValue;
							                         oCOM.HexToStr(&b, ref S1, 1);
							                         oCOM.HexToStr((byte*) &fl, ref S2, 4);
							                         S = S + S1 + S2;
							                     }
					                          else
						                         {
							                          // The first-slot check compares with 12, the start
							                          // index of this block. Each block below repeats the
							                          // pattern with its own start index.
							                          if (ii == 12) {S = "$3";break;}
							                          S = S + "0000000000";
							                     }
					                      }
			                          return S + ";";

			                      // Third block, pens 24..35. It is refused when Pen.Count is 24
			                      // or less.
			                      case 0xF2:
			                          S = "";
			                          for (int ii = 24; ii < 36; ii = ii + 1)
				                          {
					                          if (ii < this.Pen.Count)
						                         {
							                          b = ((PenClass) this.Pen[ii]).State;
							                          fl = (float) ((PenClass) this.Pen[ii]).pValue;
							                          oCOM.HexToStr(&b, ref S1, 1);
							                          oCOM.HexToStr((byte*) &fl, ref S2, 4);
							                          S = S + S1 + S2;
							                     }
					                          else
						                         {
							                         if (ii == 24) {S = "$3";break;}
							                         S = S + "0000000000";
							                     }
					                      }
			                          return S + ";";
                                  
			                      // Fourth block, pens 36..47. It is refused when Pen.Count is 36
			                      // or less.
			                      case 0xF3:
			                          S = "";
			                          for (int ii = 36; ii < 48; ii = ii + 1)
				                          {
					                          if (ii < this.Pen.Count)
						                         {
							                          b = ((PenClass) this.Pen[ii]).State;
							                          fl = (float) ((PenClass) this.Pen[ii]).pValue;
							                          oCOM.HexToStr(&b, ref S1, 1);
							                          oCOM.HexToStr((byte*) &fl, ref S2, 4);
							                          S = S + S1 + S2;
							                     }
					                          else
						                         {
							                         if (ii == 36) {S = "$3";break;}
							                         S = S + "0000000000";
							                     }
					                      }
			                          return S + ";";

			                      // Fifth block, pens 48..59. It is refused when Pen.Count is 48
			                      // or less.
			                      case 0xF4:
			                          S = "";
			                          for (int ii = 48; ii < 60; ii = ii + 1)
				                          {
					                          if (ii < this.Pen.Count)
						                         {
							                          b = ((PenClass) this.Pen[ii]).State;
							                          fl = (float) ((PenClass) this.Pen[ii]).pValue;
							                          oCOM.HexToStr(&b, ref S1, 1);
							                          oCOM.HexToStr((byte*) &fl, ref S2, 4);
							                          S = S + S1 + S2;
							                     }
					                          else
						                         {
							                          if (ii == 48) {S = "$3";break;}
							                          S = S + "0000000000";
							                     }
					                      }
			                          return S + ";";

			                      // Sixth block, pens 60..71. It is refused when Pen.Count is 60
			                      // or less.
			                      case 0xF5:
			                          S = "";
			                          for (int ii = 60; ii < 72; ii = ii + 1)
				                          {
					                          if (ii < this.Pen.Count)
						                          {
							                          b = ((PenClass) this.Pen[ii]).State;
							                          fl = (float) ((PenClass) this.Pen[ii]).pValue;
							                          oCOM.HexToStr(&b, ref S1, 1);
							                          oCOM.HexToStr((byte*) &fl, ref S2, 4);
							                          S = S + S1 + S2;
							                      }
					                          else
						                          {
							                          if (ii == 60) {S = "$3";break;}
							                          S = S + "0000000000";
							                      }
					                      }
			                          return S + ";";

			                      // Seventh block, pens 72..83. It is refused when Pen.Count is 72
			                      // or less.
			                      case 0xF6:
			                          S = "";
			                          for (int ii = 72; ii < 84; ii = ii + 1)
				                          {
					                          if (ii < this.Pen.Count)
						                         {
							                          b = ((PenClass) this.Pen[ii]).State;
							                          fl = (float) ((PenClass) this.Pen[ii]).pValue;
							                          oCOM.HexToStr(&b, ref S1, 1);
							                          oCOM.HexToStr((byte*) &fl, ref S2, 4);
							                          S = S + S1 + S2;
							                     }
					                          else
						                         {
							                          if (ii == 72) {S = "$3";break;}
							                          S = S + "0000000000";
							                     }
					                      }
			                          return S + ";";

			                      // Eighth and last block, pens 84..95. Pens at index 96 and above
			                      // are not reachable through these block codes.
			                      case 0xF7:
			                          S = "";
			                          for (int ii = 84; ii < 96; ii = ii + 1)
				                          {
					                          if (ii < this.Pen.Count)
						                         {
							                          b = ((PenClass) this.Pen[ii]).State;
							                          fl = (float) ((PenClass) this.Pen[ii]).pValue;
							                          oCOM.HexToStr(&b, ref S1, 1);
							                          oCOM.HexToStr((byte*) &fl, ref S2, 4);
							                          S = S + S1 + S2;
							                     }
					                          else
						                         {
							                          if (ii == 84) {S = "$3";break;}
							                          S = S + "0000000000";
							                     }
					                      }
			                          return S + ";";

			                      // Any device-level code not listed, for example 0x20 or 0xF8, is
			                      // refused.
			                      default:
			                          return "$3;";
                                  
			                     }
		                     }
		                 else
		                     {
		                      // A nonzero b1 is an index starting at 1 into the collection chosen
		                      // by ParSection: 0 Periferals, 1 Pen, 2 Event, 3 Screen, 4 the
		                      // MainForm user list, 5 Report. Any other ParSection value is
		                      // refused at the bottom of this switch.
		                      switch (this.ParSection)
			                     {
			                      case 0x00:
			                          // b1 is at least 1 here, so b1 - 1 is a valid index whenever
			                          // b1 does not exceed Count. For example, with 3 entries, b1
			                          // = 3 selects the last one and b1 = 4 is refused.
			                          if (b1 > this.Periferals.Count) return "$3;";
			                          // Periferals is read without taking its SyncRoot, unlike the
			                          // other collections below.
			                          Periferal = (PeriferalsClass) this.Periferals[b1 - 1];
			                          // A zero b2 reads a field of the Periferal itself. A nonzero
			                          // b2 selects one of its Channal entries, numbered from 1.
			                          if (b2 == 0)
				                          {
					                       switch (b3)
						                      {
						                        case 0x01:
						                            return Periferal.Name + ";";
                                                
						                        case 0x02:
						                            // Type is copied into int i, and only two bytes of
						                            // that int's storage are encoded.
						                            i = Periferal.Type;
						                            oCOM.HexToStr((byte*) &i, ref S1, 2);
						                            return S1 + ";";
                                                
						                        case 0x03:
						                            // The ADCCount, DInCount, RelayCount and PVICount
						                            // fields are each sent as one byte.
						                            b = Periferal.ADCCount;
						                            oCOM.HexToStr(&b, ref S1, 1);
						                            return S1 + ";";
                                                
						                        case 0x04:
						                            b = Periferal.DInCount;
						                            oCOM.HexToStr(&b, ref S1, 1);
						                            return S1 + ";";
                                                
						                        case 0x05:
						                            b = Periferal.RelayCount;
						                            oCOM.HexToStr(&b, ref S1, 1);
						                            return S1 + ";";
                                                
						                        case 0x06:
						                            b = Periferal.PVICount;
						                            oCOM.HexToStr(&b, ref S1, 1);
						                            return S1 + ";";
                                                
						                        default:
						                            return "$3;";
                                                
						                       }
					                   }
				                  // b2 is 1..255 at this point, because zero was handled above.
				                  // The same index-from-1 check as for b1 applies to Channal.
				                  if (b2 > Periferal.Channal.Count) return "$3;";
				                  Channals = (PeriferalsClass.Channal_class) Periferal.Channal[b2 - 1];
                                 
				                  switch (b3)
					                  {
					                   // Field 0 is the live reading: the State byte followed
					                   // immediately by pValue as a four-byte float, giving one
					                   // combined reply.
					                   case 0x00:
					                       b = Channals.State;
					                       fl = (float) Channals.pValue;
					                       oCOM.HexToStr(&b, ref S1, 1);
					                       oCOM.HexToStr((byte*) &fl, ref S2, 4);
					                       return S1 + S2 + ";";
                                         
					                   case 0x01:
					                       return Channals.Name + ";";
                                          
					                   case 0x02:
					                       b = Channals.Type;
					                       oCOM.HexToStr(&b, ref S1, 1);
					                       return S1 + ";";
                                          
					                   case 0x03:
					                       // Fields 0x03 to 0x14 only apply to a channel of Type
					                       // 0. For any other Type they return "$3;" without
					                       // reading the field.
					                       if (Channals.Type != 0x00) return "$3;";
					                       b = Channals.typedat;
					                       oCOM.HexToStr(&b, ref S1, 1);
					                       return S1 + ";";
                                          
					                   case 0x04:
					                       if (Channals.Type != 0x00) return "$3;";
					                       b = Channals.Sxema;
					                       oCOM.HexToStr(&b, ref S1, 1);
					                       return S1 + ";";
                                          
					                   case 0x05:
					                       if (Channals.Type != 0x00) return "$3;";
					                       b = Channals.Usr;
					                       oCOM.HexToStr(&b, ref S1, 1);
					                       return S1 + ";";
                                          
					                   case 0x06:
					                       if (Channals.Type != 0x00) return "$3;";
					                       // R0, Rprov and the correction and range limits below
					                       // are floating values narrowed to float before their
					                       // four bytes are encoded.
					                       fl = (float) Channals.R0;
					                       oCOM.HexToStr((byte*) &fl, ref S2, 4);
					                       return S2 + ";";
                                          
					                   case 0x07:
					                       if (Channals.Type != 0x00) return "$3;";
					                       fl = (float) Channals.Rprov;
					                       oCOM.HexToStr((byte*) &fl, ref S2, 4);
					                       return S2 + ";";
                                          
					                   case 0x08:
					                       if (Channals.Type != 0x00) return "$3;";
					                       fl = (float) Channals.CorrPointMax;
					                       oCOM.HexToStr((byte*) &fl, ref S2, 4);
					                       return S2 + ";";
                                          
					                   case 0x09:
					                       if (Channals.Type != 0x00) return "$3;";
					                       fl = (float) Channals.CorrPointMin;
					                       oCOM.HexToStr((byte*) &fl, ref S2, 4);
					                       return S2 + ";";
                                          
					                   case 0x0A:
					                       if (Channals.Type != 0x00) return "$3;";
					                       b = Channals.CorrEnable;
					                       oCOM.HexToStr(&b, ref S1, 1);
					                       return S1 + ";";
                                          
					                   case 0x0B:
					                       if (Channals.Type != 0x00) return "$3;";
					                       fl = (float) Channals.Corr0;
					                       oCOM.HexToStr((byte*) &fl, ref S2, 4);
					                       return S2 + ";";
                                          
					                   case 0x0C:
					                       if (Channals.Type != 0x00) return "$3;";
					                       fl = (float) Channals.CorrDiap;
					                       oCOM.HexToStr((byte*) &fl, ref S2, 4);
					                       return S2 + ";";
                                          
					                   case 0x0D:
					                       if (Channals.Type != 0x00) return "$3;";
					                       fl = (float) Channals.DiapMax;
					                       oCOM.HexToStr((byte*) &fl, ref S2, 4);
					                       return S2 + ";";
                                          
					                   case 0x0E:
					                       if (Channals.Type != 0x00) return "$3;";
					                       fl = (float) Channals.DiapMin;
					                       oCOM.HexToStr((byte*) &fl, ref S2, 4);
					                       return S2 + ";";
                                          
					                   case 0x0F:
					                       if (Channals.Type != 0x00) return "$3;";
					                       fl = (float) Channals.CutLow;
					                       oCOM.HexToStr((byte*) &fl, ref S2, 4);
					                       return S2 + ";";
                                          
					                   case 0x10:
					                       if (Channals.Type != 0x00) return "$3;";
					                       fl = (float) Channals.CutHi;
					                       oCOM.HexToStr((byte*) &fl, ref S2, 4);
					                       return S2 + ";";
                                          
					                   case 0x11:
					                       if (Channals.Type != 0x00) return "$3;";
					                       b = Channals.typecomp;
					                       oCOM.HexToStr(&b, ref S1, 1);
					                       return S1 + ";";
                                          
					                   case 0x12:
					                       if (Channals.Type != 0x00) return "$3;";
					                       fl = (float) Channals.Pcomp0;
					                       oCOM.HexToStr((byte*) &fl, ref S2, 4);
					                       return S2 + ";";
                                          
					                   case 0x13:
					                       if (Channals.Type != 0x00) return "$3;";
					                       b = Channals.KvKor;
					                       oCOM.HexToStr(&b, ref S1, 1);
					                       return S1 + ";";
                                          
					                   case 0x14:
					                       if (Channals.Type != 0x00) return "$3;";
					                       b = Channals.LinKvKor;
					                       oCOM.HexToStr(&b, ref S1, 1);
					                       return S1 + ";";
                                          
					                   case 0x15:
					                       // Calc is readable for channel Types 2 and 3 and is
					                       // returned as text. Every other Type is refused.
					                       if ((Channals.Type != 2) && (Channals.Type != 3)) return "$3;";
					                       return Channals.Calc + ";";
                                          
					                   case 0x16:
					                       // Major is read only for Type 2 channels.
					                       if (Channals.Type != 2) return "$3;";
					                       b = Channals.Major;
					                       oCOM.HexToStr(&b, ref S1, 1);
					                       return S1 + ";";
                                          
					                   case 0x17:
					                       // dPL, dPH and PVIType are read only for Type 3
					                       // channels.
					                       if (Channals.Type != 3) return "$3;";
					                       fl = (float) Channals.dPL;
					                       oCOM.HexToStr((byte*) &fl, ref S2, 4);
					                       return S2 + ";";
                                          
					                   case 0x18:
					                       if (Channals.Type != 3) return "$3;";
					                       fl = (float) Channals.dPH;
					                       oCOM.HexToStr((byte*) &fl, ref S2, 4);
					                       return S2 + ";";
                                          
					                   case 0x19:
					                       if (Channals.Type != 3) return "$3;";
					                       b = Channals.PVIType;
					                       oCOM.HexToStr(&b, ref S1, 1);
					                       return S1 + ";";
                                          
					                   default:
					                       return "$3;";
				                      }

			                      case 0x01:
			                          // The Pen lock is held only for the bounds check and the
			                          // fetch. Returning inside the try still runs finally, so the
			                          // lock is released on the early "$3;" as well.
			                          Monitor.Enter(Pen.SyncRoot);
			                          try
			                              {
			                               if (b1 > this.Pen.Count) return "$3;";
			                               Pens = (PenClass) this.Pen[b1 - 1];
		                               }
			                          finally
			                              {
				                           Monitor.Exit(Pen.SyncRoot);
			                              }
			                          // A zero b2 reads a field of the pen itself. Otherwise the
			                          // two characters of s2 decide whether a Ust or a Trend entry
			                          // is addressed.
			                          if (b2 == 0)
				                          {
					                       switch (b3)
						                      {
						                       // Same State-plus-pValue pairing as the channel
						                       // reading and the F0..F7 blocks.
						                       case 0x00:
						                           b = Pens.State;
						                           fl = (float) Pens.pValue;
						                           oCOM.HexToStr(&b, ref S1, 1);
						                           oCOM.HexToStr((byte*) &fl, ref S2, 4);
						                           return S1 + S2 + ";";
                                              
						                       case 0x01:
						                           return Pens.Name + ";";
                                              
						                       case 0x02:
						                           b = Pens.Razm;
						                           oCOM.HexToStr(&b, ref S1, 1);
						                           return S1 + ";";
                                              
						                       case 0x03:
						                           b = Pens.color;
						                           oCOM.HexToStr(&b, ref S1, 1);
						                           return S1 + ";";
                                              
						                       case 0x04:
						                           // width is narrowed to one byte before encoding.
						                           b = (byte) Pens.width;
						                           oCOM.HexToStr(&b, ref S1, 1);
						                           return S1 + ";";
                                              
						                       case 0x05:
						                           return Pens.Calc + ";";
                                              
						                       case 0x06:
						                           b = Pens.zn;
						                           oCOM.HexToStr(&b, ref S1, 1);
						                           return S1 + ";";
                                              
						                       case 0x07:
						                           fl = (float) Pens.MaxVal;
						                           oCOM.HexToStr((byte*) &fl, ref S2, 4);
						                           return S2 + ";";

						                       case 0x08:
						                           fl = (float) Pens.MinVal;
						                           oCOM.HexToStr((byte*) &fl, ref S2, 4);
						                           return S2 + ";";
                                              
						                       case 0x09:
						                           b = Pens.GMode;
						                           oCOM.HexToStr(&b, ref S1, 1);
						                           return S1 + ";";
                                              
						                       case 0x0A:
						                           // Ust.Count and Trend.Count tell the reader the
						                           // valid range for the nibble indexes used below.
						                           b = (byte) Pens.Ust.Count;
						                           oCOM.HexToStr(&b, ref S1, 1);
						                           return S1 + ";";
                                              
						                       case 0x0B:
						                           b = (byte) Pens.Trend.Count;
						                           oCOM.HexToStr(&b, ref S1, 1);
						                           return S1 + ";";
                                              
						                       case 0x0C:
						                           b = Pens.ArchivationEnable;
						                           oCOM.HexToStr(&b, ref S1, 1);
						                           return S1 + ";";
                                              
						                       case 0x0D:
						                           // Period and PeriodF are sent as total seconds in
						                           // float, like the device-level durations.
						                           fl = (float) Pens.Period.TotalSeconds;
						                           oCOM.HexToStr((byte*)&fl, ref S2, 4);
						                           return S2 + ";";

						                       case 0x0E:
						                           fl = (float) Pens.PeriodF.TotalSeconds;
						                           oCOM.HexToStr((byte*)&fl, ref S2, 4);
						                           return S2 + ";";

						                       case 0x0F:
						                           b = Pens.DataToDB;
						                           oCOM.HexToStr(&b, ref S1, 1);
						                           return S1 + ";";
                                              
						                       case 0x10:
						                             // MaxVar is a floating value sent as four bytes.
						                             // MaxSkip below is a single byte.
						                             fl = (float) Pens.MaxVar;
						                             oCOM.HexToStr((byte*) &fl, ref S2, 4);
						                             return S2 + ";";

						                       case 0x11:
						                             b = Pens.MaxSkip;
						                             oCOM.HexToStr(&b, ref S1, 1);
						                             return S1 + ";";
                                              
						                       default:
						                             return "$3;";
						                      }
					                   }

				                      // Exactly one of the two digits in s2 must be '0'. For
				                      // example, "35" is refused, "30" addresses Ust 3 and "05"
				                      // addresses Trend 5. "00" never gets here, because b2 == 0
				                      // returned above.
				                      if ((s2[0] != '0') && (s2[1] != '0')) return "$3;";

				                      // A '0' in the low digit means the high digit carries the
				                      // Ust index.
				                      if (s2[1] == '0')
					                      {
					                       // The shift keeps the high digit. For example, s2 =
					                       // "30" gives b2 = 0x30, and shifting by 4 gives 3,
					                       // which selects Ust[2]. The index therefore ranges from
					                       // 1 to 15.
					                       b2 = (byte) (b2 >> 4);
					                       // The Ust list has its own lock, held only while
					                       // checking the index and fetching the entry.
					                       Monitor.Enter(Pens.Ust.SyncRoot);
					                       try
						                      {
					                           if (b2 > Pens.Ust.Count) return "$3;";
						                       Ust = (PenClass.UstClass) Pens.Ust[b2 - 1];
						                  }
					                       finally
						                      {
						                       Monitor.Exit(Pens.Ust.SyncRoot);
						                  }
					                       switch (b3)
						                      {
						                       case 0x00:
						                             // The boolean Event flag is sent as byte 1 or 0.
						                             if (Ust.Event) b = 1; else b = 0;
						                             oCOM.HexToStr(&b, ref S1, 1);
						                             return S1 + ";";
                                              
						                       case 0x01:
						                             return Ust.Name + ";";

						                       case 0x02:
						                             fl = (float ) Ust.Value;
						                             oCOM.HexToStr((byte*) &fl, ref S2, 4);
						                             return S2 + ";";

						                       case 0x03:
						                             fl = (float) Ust.Gister;
						                             oCOM.HexToStr((byte*) &fl, ref S2, 4);
						                             return S2 + ";";
                                              
						                       case 0x04:
						                             b = Ust.Type;
						                             oCOM.HexToStr(&b, ref S1, 1);
						                             return S1 + ";";
                                              
						                       case 0x05:
						                             b = Ust.Major;
						                             oCOM.HexToStr(&b, ref S1, 1);
						                             return S1 + ";";

						                       case 0x06:
						                             // TimeOut is copied into int i and sent as two bytes
						                             // of its storage.
						                             i = Ust.TimeOut;
						                             oCOM.HexToStr((byte*) &i, ref S2, 2);
						                             return S2 + ";";

						                       case 0x07:
						                             // Cost is the last Ust field. Codes above 0x07 are
						                             // refused.
						                             b = Ust.Cost;
						                             oCOM.HexToStr(&b, ref S1, 1);
						                             return S1 + ";";
                                              
						                       default:
						                             return "$3;";
						                      }
				                  }

			                      // Reached when s2 has '0' as its high digit and a nonzero low
			                      // digit, so b2 already equals the Trend index (1..15) with no
			                      // shift. For example, "05" selects Trend[4].
			                      Monitor.Enter(Pens.Trend.SyncRoot);
			                      try
			                          {
				                       // Same index-from-1 check as for Ust, under the Trend
				                       // list's lock.
				                       if (b2 > Pens.Trend.Count) return "$3;";
				                       Trend = (PenClass.TrendClass) Pens.Trend[b2 - 1];
				                  }
			                      finally
				                      {
					               Monitor.Exit(Pens.Trend.SyncRoot);
				                  }
			                      switch (b3)
				                      {
				                       case 0x00:
				                           if (Trend.Event) b = 1; else b = 0;
				                           oCOM.HexToStr(&b, ref S1, 1);
				                           return S1 + ";";
                                          
				                       case 0x01:
				                           return Trend.Name + ";";
                                          
				                       case 0x02:
				                           fl = (float) Trend.Value;
				                           oCOM.HexToStr((byte*) &fl, ref S2, 4);
				                           return S2 + ";";
                                          
				                       case 0x03:
				                           b = Trend.Type;
				                           oCOM.HexToStr(&b, ref S1, 1);
				                           return S1 + ";";

				                       case 0x04:
				                           // TimeTrend is sent as two bytes, like Ust.TimeOut.
				                           i = Trend.TimeTrend;
				                           oCOM.HexToStr((byte*) &i, ref S2, 2);
				                           return S2 + ";";
                                          
				                       default:
				                           return "$3;";
                                          
				                      }
                              case 0x02:
                                  // Event entries are fetched under the Event lock in the same way
                                  // as pens.
                                  Monitor.Enter(Event.SyncRoot);
			                      try
				                      {
					                   if (b1 > this.Event.Count) return "$3;";
					                   Events = (EventClass) this.Event[b1 - 1];
				                  }
			                      finally
				                      {
					               Monitor.Exit(Event.SyncRoot);
				                  }
			                      // Event entries have no sub-items, so any nonzero b2 is refused.
			                      if (b2 != 0) return "$3;";
			                      switch (b3)
				                      {
				                       case 0x00:
				                           if (Events.Event) b = 1; else b = 0;
				                           oCOM.HexToStr(&b, ref S1, 1);
				                           return S1 + ";";

				                       case 0x01:
				                           return Events.Name + ";";
                                          
				                       case 0x02:
				                           b = Events.color;
				                           oCOM.HexToStr(&b, ref S1, 1);
				                           return S1 + ";";
                                          
				                       case 0x03:
				                           // Calc is returned as text, unencoded.
				                           return (Events.Calc)+";";
                                          
				                       default:
				                           return "$3;";
				                      }

			                      case 0x03:
                                  // Screen entries are fetched under the Screen lock. Here b2 is
                                  // not an index: it selects which part of the screen is read.
                                  Monitor.Enter(Screen.SyncRoot);
			                      try
				                      {
					                   if (b1 > this.Screen.Count) return "$3;";
					                   Screens = (ScreenClass) this.Screen[b1 - 1];
				                  }
			                      finally
				                      {
					               Monitor.Exit(Screen.SyncRoot);
				                  }
			                      // b2 = 0 reads the screen itself, 1 its Graphic, 2 its Gistogram
			                      // and 3 its Table. Any other value is refused.
			                      switch (b2)
				                      {
				                       case 0x00:
				                           switch (b3)
					                          {
					                           // Only fields 0x01, 0x02 and 0x04 exist at this
					                           // level. Field 0x03 falls to the default.
					                           case 0x01:
					                               return Screens.Name + ";";
                                                  
					                           case 0x02:
					                               b = Screens.Align;
					                               oCOM.HexToStr(&b, ref S1, 1);
					                               return S1 + ";";
                                                  
					                           case 0x04:
					                               b = Screens.Type;
					                               oCOM.HexToStr(&b, ref S1, 1);
					                               return S1 + ";";
                                                  
					                           default:
					                               return "$3;";
                                                  
					                          }

				                       case 0x01:
				                           switch (b3)
					                          {
					                           case 0x01:
					                               // Every Graphic field is copied as a single byte.
					                               b = Screens.Graphic.Visible;
					                               oCOM.HexToStr(&b, ref S1, 1);
					                               return S1 + ";";
                                                  
					                           case 0x02:
					                               b = Screens.Graphic.PaperSpeed;
					                               oCOM.HexToStr(&b, ref S1, 1);
					                               return S1 + ";";
                                                  
					                           case 0x03:
					                               b = Screens.Graphic.PaperColor;
					                               oCOM.HexToStr(&b, ref S1, 1);
					                               return S1 + ";";
                                                  
					                           case 0x04:
					                               b = Screens.Graphic.GridEnable;
					                               oCOM.HexToStr(&b, ref S1, 1);
					                               return S1 + ";";
                                                  
					                           case 0x05:
					                               b = Screens.Graphic.GridStep;
					                               oCOM.HexToStr(&b, ref S1, 1);
					                               return S1 + ";";

					                           case 0x06:
					                               b = Screens.Graphic.GridColor;
					                               oCOM.HexToStr(&b, ref S1, 1);
					                               return S1 + ";";
                                                  
					                           case 0x07:
					                               b = Screens.Graphic.Scale;
					                               oCOM.HexToStr(&b, ref S1, 1);
					                               return S1 + ";";
                                                  
					                           case 0x08:
					                               b = Screens.Graphic.UstEnable;
					                               oCOM.HexToStr(&b, ref S1, 1);
					                               return S1 + ";";
                                                  
					                           case 0x09:
					                               b = Screens.Graphic.PerfEnable;
					                               oCOM.HexToStr(&b, ref S1, 1);
					                               return S1 + ";";
                                                  
					                           case 0x0A:
					                               b = Screens.Graphic.PenEnable;
					                               oCOM.HexToStr(&b, ref S1, 1);
					                               return S1 + ";";

					                           case 0x0B:
					                               b = Screens.Graphic.TimeEnable;
					                               oCOM.HexToStr(&b, ref S1, 1);
					                               return S1 + ";";

					                           case 0x0C:
					                               b = Screens.Graphic.DateEnable;
					                               oCOM.HexToStr(&b, ref S1, 1);
					                               return S1 + ";";

					                           case 0x0D:
					                               b = Screens.Graphic.FontColor;
					                               oCOM.HexToStr(&b, ref S1, 1);
					                               return S1 + ";";

					                           case 0x0E:
					                               b = Screens.Graphic.DiskrEnable;
					                               oCOM.HexToStr(&b, ref S1, 1);
					                               return S1 + ";";

					                           // Graphic field codes jump from 0x0E to 0x15. Codes
					                           // 0x0F to 0x14 fall to the default and return "$3;".
					                           case 0x15:
					                               b = Screens.Graphic.ShkalaNumElements;
					                               oCOM.HexToStr(&b, ref S1, 1);
					                               return S1 + ";";

					                           default:
					                               return "$3;";                                                  
					                          }

				                       // Gistogram fields are single bytes too. ShkalaNumElements
				                       // is cast to byte before encoding.
				                       case 0x02:
				                           switch (b3)
					                          {
					                           case 0x01:
					                               b = Screens.Gistogram.Visible;
					                               oCOM.HexToStr(&b, ref S1, 1);
					                               return S1 + ";";

					                           case 0x02:
					                               b = Screens.Gistogram.PaperColor;
					                               oCOM.HexToStr(&b, ref S1, 1);
					                               return S1 + ";";
                                                  
					                           case 0x03:
					                               b = (byte) Screens.Gistogram.ShkalaNumElements;
					                               oCOM.HexToStr(&b, ref S1, 1);
					                               return S1 + ";";
                                                  
					                           case 0x04:
					                               b = Screens.Gistogram.Scale;
					                               oCOM.HexToStr(&b, ref S1, 1);
					                               return S1 + ";";
                                                  
					                           case 0x05:
					                               b = Screens.Gistogram.ShowTableRamka;
					                               oCOM.HexToStr(&b, ref S1, 1);
					                               return S1 + ";";
                                                  
					                           default:
					                               return "$3;";                                                  
					                          }
                                       // Table fields 0x01 to 0x04 are single bytes.
                                       case 0x03:
				                           switch (b3)
					                          {
					                           case 0x01:
					                               b = Screens.Table.Visible;
					                               oCOM.HexToStr(&b, ref S1, 1);
					                               return S1 + ";";
                                                  
					                           case 0x02:
					                               b = Screens.Table.PaperColor;
					                               oCOM.HexToStr(&b, ref S1, 1);
					                               return S1 + ";";
                                                  
					                           case 0x03:
					                               b = Screens.Table.MaxMinEnable;
					                               oCOM.HexToStr(&b, ref S1, 1);
					                               return S1 + ";";
                                                  
					                           case 0x04:
					                               b = Screens.Table.HiLoEnable;
					                               oCOM.HexToStr(&b, ref S1, 1);
					                               return S1 + ";";
                                                  
					                           default:
					                               return "$3;";                                                  
					                          }

				                       // Any b2 above 3 is refused for screens.
				                       default:
				                           return "$3;";
                                          
				                      }

			                      case 0x04:
				                      // The user list lives on the shared MainForm instance, and
				                      // its own SyncRoot guards the lookup. The lock is released
				                      // before Name or Password is read.
				                      Monitor.Enter(MainForm.MForm.AccessC.User.SyncRoot);
			                          try
				                          {
					                       if (b1 > MainForm.MForm.AccessC.User.Count) return "$3;";
					                       Users = (Identify_User_class.UserClass) MainForm.MForm.AccessC.User[b1 - 1];
				                      }
			                          finally
				                          {
					                        Monitor.Exit(MainForm.MForm.AccessC.User.SyncRoot);
				                      }
			                      // User entries have no sub-items, so b2 must be zero.
			                      if (b2 != 0) return "$3;";
			                      switch (b3)
				                      {
				                       case 0x01:
				                           return Users.Name + ";";

				                       case 0x02:
				                           // Password is returned as stored, as plain text
				                           // followed by ";", in the same way as Name.
				                           return Users.Password + ";";
				                       default:
				                           return "$3;";
				                      }
                              case 0x05:
				                      // Report entries follow the Event pattern: lookup under the
				                      // Report lock, and b2 must be zero.
				                      Monitor.Enter(Report.SyncRoot);
			                      try
				                      {
					                       if (b1 > this.Report.Count) return "$3;";
					                       reports = (ReportClass) this.Report[b1 - 1];
				                  }
			                      finally
				                      {
					                       Monitor.Exit(Report.SyncRoot);
				                  }
			                      if (b2 != 0) return "$3;";
			                      switch (b3)
				                      {
				                       // Field 0 pairs the State byte with pValue as a float, like
				                       // the pen and channel readings.
				                       case 0x00:
				                           b = reports.State;
				                           fl = (float) reports.pValue;
				                           oCOM.HexToStr(&b, ref S1, 1);
				                           oCOM.HexToStr((byte*) &fl, ref S2, 4);
				                           return S1 + S2 + ";";

				                       case 0x01:
				                           return reports.Name + ";";
                                          
				                       case 0x02:
				                           b = reports.ReportState;
				                           oCOM.HexToStr(&b, ref S1, 1);
				                           return S1 + ";";
                                          
				                       case 0x03:
				                           b = reports.ReportType;
				                           oCOM.HexToStr(&b, ref S1, 1);
				                           return S1 + ";";
                                          
				                       case 0x04:
				                           b = reports.IntegrOn;
				                           oCOM.HexToStr(&b, ref S1, 1);
				                           return S1 + ";";
                                          
				                       case 0x05:
				                           // Calc, Razm and RazmInt are text fields returned
				                           // without encoding. The remaining report fields are
				                           // single bytes.
				                           return (reports.Calc)+";";
                                          
				                       case 0x06:
				                           b = reports.IntegrNegFlow;
				                           oCOM.HexToStr(&b, ref S1, 1);
				                           return S1 + ";";
                                          
				                       case 0x07:
				                           return (reports.Razm)+";";
                                          
				                       case 0x08:
				                           b = reports.TimeScale;
				                           oCOM.HexToStr(&b, ref S1, 1);
				                           return S1 + ";";
                                          
				                       case 0x09:
				                           return (reports.RazmInt)+";";
                                          
			                           case 0x0A:
				                           b = reports.RepPeriodID;
				                           oCOM.HexToStr(&b, ref S1, 1);
				                           return S1 + ";";
                                          
			                           case 0x0B:
				                           b = reports.SyncHour;
				                           oCOM.HexToStr(&b, ref S1, 1);
				                           return S1 + ";";

					                       default:
				                           return "$3;";
				                      }

			                      // A ParSection value outside 0..5 makes every nonzero-b1 ID
			                      // fail.
			                      default:
				                      return "$3;";
                                  
		                     }
                     }
	              }
	              
                catch
	             {
		         // Every exception in the try maps to the same "$3;" reply as a validation
		         // failure, so a caller cannot tell the two apart.
		         return "$3;";
	             }
          }
	}
}
