/*
 * Defines an 8-bit RGBA colour value and named markers that carry one. MarkerColour derives
 * lighter or darker variants by percentage, and DerivativeValue handles each channel
 * independently. Marker stores a name and colour through SetProperty from BindableBase.
 * ValueMarker adds a single position and RangeMarker a start and end, both also set through
 * SetProperty, and each ToString includes those numbers.
 */
using System;

namespace ELTENOR.Library
{
    public struct MarkerColour 
    {
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
        public byte A { get; set; }

        /// <summary>
        /// The argument order puts alpha first, unlike the order of the properties.
        /// </summary>
        public static MarkerColour FromArgb(byte a, byte r, byte g, byte b)
        {
            return new MarkerColour
            {
                A = a,
                R = r,
                G = g,
                B = b
            };
        }

        /// <summary>
        /// Alpha is fixed at 255, whereas a default-constructed MarkerColour has all four channels,
        /// alpha included, at 0.
        /// </summary>
        public static MarkerColour FromRgb(byte r, byte g, byte b)
        {
            return new MarkerColour
            {
                A = 255,
                R = r,
                G = g,
                B = b
            };
        }

        public override string ToString()
        {
            return "R" + R.ToString()
                + " G" + G.ToString()
                + " B" + B.ToString()
                + " A" + A.ToString();
        }

        /// <summary>
        /// adjust is a percentage limited to -100..100. Negative values scale the channel toward 0
        /// by (100 + adjust)%, positive values shrink its distance from 255 by (100 - adjust)%, and
        /// both formulas round up. E.g. value 100 with adjust -25 gives ceil(75) = 75, and value
        /// 200 with adjust 50 gives 255 - ceil(55 * 0.5 = 27.5) = 255 - 28 = 227.
        /// </summary>
        public static byte DerivativeValue(byte value, int adjust)
        {
            if (adjust == 0)
            {
                // No adjustment requested
                return value;
            }
            else if (adjust <= -100)
            {
                return 0;
            }
            else if (adjust >= 100)
            {
                return 255;
            }
            else if (adjust < 0)
            {
                return (byte)Math.Ceiling((double)value * (double)(100 + adjust) * 0.01);
            }


            return (byte)(255 - ((byte)Math.Ceiling((double)(255 - value) * (double)(100 - adjust) * 0.01)));
        }

        /// <summary>
        /// Each channel gets its own percentage, with alpha first in the argument list.
        /// </summary>
        public MarkerColour Derivative(int apc, int rpc, int gpc, int bpc)
        {
            return new MarkerColour
            {
                A = DerivativeValue(A, apc),
                R = DerivativeValue(R, rpc),
                G = DerivativeValue(G, gpc),
                B = DerivativeValue(B, bpc),
            };
        }

        /// <summary>
        /// Alpha is kept unchanged and only R, G and B are adjusted.
        /// </summary>
        public MarkerColour Derivative(int rpc, int gpc, int bpc)
        {
            return new MarkerColour
            {
                A = A,
                R = DerivativeValue(R, rpc),
                G = DerivativeValue(G, gpc),
                B = DerivativeValue(B, bpc),
            };
        }

        /// <summary>
        /// Applies one percentage to all three colour channels: a positive value lightens toward
        /// white, a negative one darkens toward black, and alpha stays.
        /// </summary>
        public MarkerColour Derivative(int percent)
        {
            return new MarkerColour
            {
                A = A,
                R = DerivativeValue(R, percent),
                G = DerivativeValue(G, percent),
                B = DerivativeValue(B, percent),
            };
        }
    }

    public class Marker : BindableBase
    {

       
        private string _Name;
        public string Name
        {
            get { return _Name; }
            set
            {
                SetProperty(ref _Name, value);
            }
        }

        private MarkerColour _Colour;
        public MarkerColour Colour
        {
            get { return _Colour; }
            set
            {
                SetProperty(ref _Colour, value);
            }
        }

        public Marker(string name, MarkerColour colour)
        {
            // The constructor goes through the property setters rather than the fields, so
            // SetProperty also runs for the initial values.
            Name = name;
            Colour = colour;
        }

        public override string ToString()
        {
            return Name;
        }

    }

    public class ValueMarker : Marker
    {

        private double _Value;
        public double Value
        {
            get { return _Value; }
            set
            {
                SetProperty(ref _Value, value);
            }
        }

        /// <summary>
        /// The base constructor sets Name and Colour before Value is assigned here.
        /// </summary>
        public ValueMarker(string name, MarkerColour colour, double value) : base( name, colour)
        {            
            Value = value;
        }

        public override string ToString()
        {
            return Name + " at " + Value.ToString();
        }
    }

    public class RangeMarker : Marker
    {

        private double _Start;
        public double Start
        {
            get { return _Start; }
            set
            {
                SetProperty(ref _Start, value);
            }
        }

        private double _End;
        public double End
        {
            get { return _End; }
            set
            {
                SetProperty(ref _End, value);
            }
        }


        /// <summary>
        /// Start and End are stored as given, with no check on their order, so End may be below
        /// Start.
        /// </summary>
        public RangeMarker(string name, MarkerColour colour, double start, double end) : base(name, colour)
        {
            Start = start;
            End = end;
        }

        public override string ToString()
        {
            return Name + " at (" + Start.ToString() +", "+ End.ToString() + ")";
        }

    }
}
