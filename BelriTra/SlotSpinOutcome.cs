/*
 * Records the reel stops of one spin and tells which symbol sits at any reel and row. The
 * constructor accepts stops either as raw indexes or as already normalized ones, fills in both
 * forms for the initial stops, then applies each reel's nudge to get the final stops. Every symbol
 * lookup funnels through GetSymbol, which reads the final raw stop and then applies symbol
 * overrides when present. Equality and hashing look only at the final normalized stops, so
 * outcomes with the same stops compare equal whatever their overrides or bonus wheel stop.
 */
using System;
using System.Collections.Generic;
using System.Text;
using PrineFen.Foundation;

namespace BelriTra
{
	class SlotSpinOutcome : ISlotSpinOutcome
	{
		#region Private members

		readonly ISlotReel[] _reels;
		/// <summary>
		/// Each stop is kept twice, as the reel's raw index and as the normalized index; only the
		/// final normalized form is exposed through ReelStops and used for equality.
		/// </summary>
		readonly int[] _initialSpinResults;
		readonly int[] _initialSpinResultsNormalized;
		readonly int[] _finalSpinResults;
		readonly int[] _finalSpinResultsNormalized;
		readonly ISlotSymbolOverrides _symbolOverrides;
		readonly ISlotWheelSymbolInstance _bonusWheelResult;

		public int[] ReelStopsRaw { get { return _finalSpinResults; } }

		#endregion

		public SlotSpinOutcome(ISlotConfig config, int[] spinResults, int bonusSpinResult, ISlotSymbolOverrides symbolOverrides, bool normalizedIndexes = false)
		{
			if (config == null) throw new ArgumentNullException("config");
			if (spinResults == null) throw new ArgumentNullException("spinResults");
			// The loops below index _reels by position in spinResults, so one entry per reel is
			// required.
			if (spinResults.Length != config.NumberOfReels) throw new InvalidOperationException("Size of the spin results array does not match actual number of reels");

			_reels = config.Reels;

			_initialSpinResults = new int[spinResults.Length];
			_initialSpinResultsNormalized = new int[spinResults.Length];
			_finalSpinResults = new int[spinResults.Length];
			_finalSpinResultsNormalized = new int[spinResults.Length];

			_symbolOverrides = symbolOverrides;

			// A negative bonusSpinResult means no bonus wheel stop, leaving _bonusWheelResult
			// null.
			if (bonusSpinResult >= 0)
				_bonusWheelResult = config.BonusWheel[bonusSpinResult];

			if (normalizedIndexes)
			{
				for (int x = 0; x < spinResults.Length; x++)
				{
					_initialSpinResults[x] = _reels[x].GetRawSymbolIndex(spinResults[x]);
					_initialSpinResultsNormalized[x] = spinResults[x];
				}
			}
			else
			{
				for (int x = 0; x < spinResults.Length; x++)
				{
					// Integer division picks the middle row: 3 rows gives row 1, 4 rows gives row
					// 2.
					int centerRowIndex = _reels[x].NumberOfRows / 2;

					_initialSpinResults[x] = spinResults[x];    // center row indexes are EXTERNAL REPRESENTATION of 
																// symbol outcome, get it normalized
					_initialSpinResultsNormalized[x] = _reels[x].GetSymbolIndexForRow(centerRowIndex, spinResults[x]);
				}
			}

			for (int x = 0; x < spinResults.Length; x++)
			{
				// The nudge is applied in normalized space, and the raw stop is shifted by the
				// same delta: raw 10, normalized 4, nudged to 6 gives final raw 12.
				_finalSpinResultsNormalized[x] = _reels[x].GetNudgedIndex(_initialSpinResultsNormalized[x]);

				_finalSpinResults[x] = _initialSpinResults[x] + _finalSpinResultsNormalized[x] - _initialSpinResultsNormalized[x];
			}
		}

		#region ISlotSpinOutcome Members

		public int Length { get { return _initialSpinResultsNormalized.Length; } }

		public int[] ReelStopsInitial { get { return _initialSpinResultsNormalized; } }

		public int[] ReelStops { get { return _finalSpinResultsNormalized; } }

		public ISlotSymbolInstance[] ReelStopSymbols { get { return GetSymbols(null, 0); } }

		public ISlotWheelSymbolInstance BonusWheelStopSymbol { get { return _bonusWheelResult; } }

		public ISlotSymbolOverrides SymbolOverrides { get { return _symbolOverrides; } }

		public ISlotSymbolInstance[] GetSymbols(int[] rowIndexes, int count)
		{
			if (rowIndexes == null)
			{
				// A count of zero, a negative count or one beyond the reel count means all reels;
				// each reel contributes its center row symbol.
				if (count <= 0 || count > _finalSpinResults.Length) count = _finalSpinResults.Length;

				ISlotSymbolInstance[] symbols = new ISlotSymbolInstance[count];

				for (int x = 0; x < count; x++)
				{
					int centerRowIndex = _reels[x].NumberOfRows / 2;
					symbols[x] = GetSymbol(x, centerRowIndex);
				}

				return symbols;
			}
			else
			{
				// Count is clamped to both the supplied rows and the number of reels;
				// rowIndexes[x] is the row to read on reel x.
				if (count <= 0 || count > rowIndexes.Length) count = rowIndexes.Length;
				if (count > _finalSpinResults.Length) count = _finalSpinResults.Length;

				ISlotSymbolInstance[] symbols = new ISlotSymbolInstance[count];

				for (int x = 0; x < count; x++)
				{
					symbols[x] = GetSymbol(x, rowIndexes[x]);
				}

				return symbols;
			}
		}

		public ISlotSymbolInstance[] GetSymbolsForRow(int rowIndex)
		{
			ISlotSymbolInstance[] symbols = new ISlotSymbolInstance[_finalSpinResults.Length];

			for (int x = 0; x < symbols.Length; x++)
			{
				symbols[x] = GetSymbol(x, rowIndex);
			}
			return symbols;
		}

		public ISlotSymbolInstance[] GetSymbolsForReel(int reelIndex)
		{
			ISlotSymbolInstance[] symbols = new ISlotSymbolInstance[_reels[reelIndex].NumberOfRows];

			for (int x = 0; x < symbols.Length; x++)
			{
				symbols[x] = GetSymbol(reelIndex, x);
			}
			return symbols;
		}

		public ISlotSymbolInstance[] GetSymbolsForReels(int reelsCount)
		{
			// Same default as GetSymbols; the result is flattened reel by reel, all rows of reel 0
			// first, then reel 1, and so on.
			if (reelsCount <= 0 || reelsCount > _reels.Length) reelsCount = _reels.Length;

			List<ISlotSymbolInstance> symbols = new List<ISlotSymbolInstance>(reelsCount);

			for (int x = 0; x < reelsCount; x++)
			{
				for (int y = 0; y < _reels[x].NumberOfRows; y++)
				{
					symbols.Add(GetSymbol(x, y));
				}
			}

			return symbols.ToArray();
		}

		public ISlotSymbolInstance GetSymbol(int reelIndex, int rowIndex)
		{
			// Reads from the final raw stop, so nudges are reflected in every lookup.
			ISlotSymbolInstance sym = _reels[reelIndex].GetSymbolForRow(rowIndex, _finalSpinResults[reelIndex]);

			if (_symbolOverrides != null)
				return _symbolOverrides.GetOverride(sym);

			return sym;
		}

		public string GetSymbolNames(int[] rowIndexes)
		{
			if (rowIndexes == null)
			{
				var symbols = GetSymbols(null, 0);
				return GetOutcomeNameInternal(symbols);
			}
			else
			{
				var symbols = GetSymbols(rowIndexes, 0);
				return GetOutcomeNameInternal(symbols);
			}
		}

		public string GetSymbolNames(int rowIndex)
		{
			var symbols = GetSymbolsForRow(rowIndex);
			return GetOutcomeNameInternal(symbols);
		}

		public bool Equals(ISlotSpinOutcome other)
		{
			if (other != null)
			{
				// Initial stops, overrides and the bonus wheel result are not compared.
				if (_finalSpinResultsNormalized.Length != other.Length) return false;

				for (int x = 0; x < _finalSpinResultsNormalized.Length; x++)
				{
					if (_finalSpinResultsNormalized[x] != other.ReelStops[x]) return false;
				}

				return true;
			}

			return false;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as ISlotSpinOutcome);
		}

		public override int GetHashCode()
		{
			// Order-sensitive combination of the final normalized stops, matching Equals: stops
			// {2, 5} hash to 2 * 31 + 5 = 67.
			int hash = 0;
			for (int x = 0; x < _finalSpinResultsNormalized.Length; x++)
				hash = hash * 31 + _finalSpinResultsNormalized[x];
			return hash;
		}

		public override string ToString()
		{
			// always returns names for all symbols
			return GetSymbolNames((int[])null);
		}

		#endregion

		#region Private methods

		private string GetOutcomeNameInternal(ISlotSymbolInstance[] symbols)
		{
			StringBuilder sb = new StringBuilder(32);

			for (int y = 0; y < symbols.Length; y++)
			{
				ISlotSymbolInstance symbol = symbols[y];
				if (_symbolOverrides != null) symbol = _symbolOverrides.GetOverride(symbol);

				// Names are joined with '|' and a missing symbol is written as "null", for example
				// "A|B|null".
				if (y > 0) sb.Append('|');

				if (symbol != null)
					sb.Append(symbol.Name);
				else
					sb.Append("null");
			}

			return sb.ToString();
		}

		#endregion
	}
}
