/*
 * Validates text as a REAL literal by prefixing it with REAL# and walking the language model
 * scanner's tokens, then checks the sign of the result against the allowed ranges. Errors are
 * shown on the given control through an optional ErrorProvider, which is cleared when the value
 * passes.
 */
using System;
using System.Text;
using System.Windows.Forms;

using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Engine;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Online;
using _3S.ElreVia.Core.Views;

using _3S.ElreVia.DeviceObject;
using _3S.ElreVia.DeviceEditor;

using _3S.ElreVia.Core.LanguageModel;

namespace _3S.ElreVia.DeviceEditorSoftMotion
{
	abstract class General
	{
		/// <summary>
		/// bResult is only ever set to false, so the caller must set it to true beforehand. Checks
		/// run in the order positive, negative, zero, and the first failure wins: "2.5" with
		/// bPosAllowed false sets ValueMustNotBePositive and returns 2.5, while "0" with
		/// bZeroAllowed false sets ValueMustNotBeZero and returns 0.
		/// </summary>
		public static double CheckREALSetEP(ErrorProvider ep, Control c, string stValue, bool bPosAllowed, bool bZeroAllowed, bool bNegAllowed, ref bool bResult)
		{
			double value=0.0;
			IScanner scanner;
			IToken itToken;
			bool bError;
			Operator op;
			bool bReal;
			try
			{
				scanner = SystemInstances.LanguageModelMgr.CreateScanner("", false, false, false, false);
                SystemInstances.LanguageModelMgr.CreateParser(scanner);

				ulong ulValue;
				int iPos=0;
				string s="REAL#"+stValue;

				scanner.Initialize(s);
				scanner.GetNext(out itToken);

				// Each integer or floating-point token overwrites value, so the last numeric token
				// in the text is the one checked and returned.
				do
				{
					if (itToken.Type == TokenType.Integer)
					{
						scanner.GetInteger(itToken, out ulValue, out bError, out op, out bReal);
						if (bReal)
							throw new Exception();
						value= (double) ulValue;
					}
					else if (itToken.Type == TokenType.Boolean)
					{
						scanner.GetBoolean(itToken);
					}
					else if (itToken.Type == TokenType.FloatingPoint)
					{
						scanner.GetReal(itToken, out value, out op, out bReal);
						if (bReal)
							throw new Exception();
					}
					else if (itToken.Type == TokenType.BracketStr)
						throw new Exception();
					else if (itToken.Type != TokenType.Minus)
						iPos++;
					scanner.GetNext(out itToken);
				}
				while	(itToken.Type != TokenType.EOF);
			}
			catch
			{
				// Any exception from the scanner, or a token rejected in the loop, ends here with
				// 0.0 and the LREAL format message.
				if (ep != null)
					ep.SetError(c, Strings.GetString("NotCorrectLREALValue"));
				bResult=false;
				return 0.0;
			}
			if (value > 0 && bPosAllowed == false)
			{
				if (ep != null)
					ep.SetError(c, Strings.GetString("ValueMustNotBePositive"));
				bResult=false;
				return value;
			}
			if (value < 0 && bNegAllowed == false)
			{
				if(ep != null)
					ep.SetError(c, Strings.GetString("ValueMustNotBeNegative"));
				bResult=false;
				return value;
			}
			if (value == 0 && bZeroAllowed == false)
			{
				if (ep != null)
					ep.SetError(c, Strings.GetString("ValueMustNotBeZero"));
				bResult=false;
				return value;
			}

			// A passing value clears any error that an earlier call left on the control.
			if (ep != null)
				ep.SetError(c, null);
			return value;
		}
	}
}
