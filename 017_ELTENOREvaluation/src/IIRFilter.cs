using System;

namespace ELTENOR.Evaluation
{
	// Filter implements a discrete IIR filter.  The filter coefficients follow the
	// matlab convention.  b is transfer function numerator and a is denominator.
	public class IIRFilter
	{
		// Feedforward coefficients
		private double[] _inputCoefficients;
		// Feedback coefficients
		private double[] _outputCoefficients;

		// Default filter order
		private int _filterOrder = 4;

		// Buffer of last inputs for filtering
		private double[] _inputBuffer;
		// Buffer of last outputs for filtering
		private double[] _outputBuffer;
		// Stores position of last value in filter buffers (-1 means no added values)
		private int _valuePosition = -1;

		// If filter gets a zero value input, it will reset all values and return 0 if
		// this option is set to true.  This negates most of the weird edge behavior
		// that can happen after no movement has been received for a long time.
		private bool _resetAfterZero;

		// Constructor
		public IIRFilter(double[] bCoefficients, double[] aCoefficients)
		{
			if (bCoefficients == null)
			{
				throw new ArgumentNullException(nameof(bCoefficients));
			}

			if (aCoefficients == null)
			{
				throw new ArgumentNullException(nameof(aCoefficients));
			}

			// Numerator and denominator must have equal length, and that length becomes the buffer
			// size.
			if (bCoefficients.Length != aCoefficients.Length)
			{
				throw new ArgumentException("Coefficient arrays must be the same length");
			}

			if (bCoefficients.Length == 0)
			{
				throw new ArgumentException("Coefficient arrays must containt at least 1 value");
			}

			// Set filter order
			_filterOrder = bCoefficients.Length;

			_inputCoefficients = new double[_filterOrder];
			_outputCoefficients = new double[_filterOrder];

			Array.Copy(bCoefficients, _inputCoefficients, _filterOrder);
			Array.Copy(aCoefficients, _outputCoefficients, _filterOrder);
		}

		// Process a single sample and return a new value
		public double ProcessSample(double inputValue)
		{
			// An exact zero input yields zero and schedules a reset, so the next non-zero sample
			// restarts the filter from that value.
			if (inputValue == 0.0)
			{
				// Indicate that filters should reset if resetting after a 0 is active
				_resetAfterZero = true;
				// We return 0 because of this.
				return 0.0;
			}

			// Check if we need to reset the filter
			if (_inputBuffer == null || _resetAfterZero)
			{
				// Clear the pending reset
				_resetAfterZero = false;

				// Initialize buffers and fill with current value
				_inputBuffer = new double[_filterOrder];
				_outputBuffer = new double[_filterOrder];
				_valuePosition = -1;

				// Both histories are filled with the first value, so a constant input passes
				// straight through with no start-up transient.
				for (int t = 0; t < _filterOrder; t++)
				{
					_inputBuffer[t] = inputValue;
					_outputBuffer[t] = inputValue;
				}

				return inputValue;
			}

			// Increment 
			_valuePosition = IncrementLowOrderPosition(_valuePosition);
			// Store new input value in low order value position
			_inputBuffer[_valuePosition] = inputValue;
			// Set output buffer of low order value position to 0
			_outputBuffer[_valuePosition] = 0.0;

			// The current filtered output is calculated from the current
			// value, the past input values, and the past output values.
			// This starts at the low order position (where the current value is
			// stored and decrements with each iteration.
			for (int i = 0, l = _valuePosition; i < _filterOrder; i++)
			{
				// Coefficient i pairs with the value i steps back in the ring buffer. Index 0
				// reaches the slot being computed, still zero in the output buffer, so a[0] has no
				// effect.
				_outputBuffer[_valuePosition] += _inputCoefficients[i] * _inputBuffer[l] - _outputCoefficients[i] * _outputBuffer[l];
				l = DecrementLowOrderPosition(l);
			}

			// Return value from low order output
			return _outputBuffer[_valuePosition];
		}

		// Decrement filter buffer position
		private int DecrementLowOrderPosition(int j)
		{
			if ((j = j - 1) < 0)
			{
				j = j + _filterOrder;
			}

			return j;
		}

		// Increment filter buffer positon
		private int IncrementLowOrderPosition(int position)
		{
			// Wraps the ring index; with order 5, position 4 moves to 0.
			return (position + 1) % _filterOrder;
		}
	}
}
