/*
 * Wraps a System.Drawing Color in a mutable struct that also carries hue, saturation and value
 * fields, so callers can read or edit a color in either form. Every path that sets the stored
 * Color, apart from HSVToRGB, ends in RGBToHSV, which refreshes H, S and V from it. This covers
 * the constructors, the FromArgb overloads and the conversion from Color. The reverse direction
 * happens only when HSVToRGB is called explicitly. Arithmetic operators, Mix and equality work on
 * the ARGB channels alone. Parse and FromString turn text into colors, and FromString can also
 * resolve names through the named static properties by reflection.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Globalization;

namespace DevOperate
{
	public struct MyColor
	{
		/// <summary>
		/// Holds the ARGB value that A, R, G, B, ToArgb, equality and the conversion to Color all
		/// read; H, S and V are a derived copy that only RGBToHSV and HSVToRGB keep in step with
		/// it.
		/// </summary>
		private Color BaseColor;
		private float m_h;
		/// <summary>
		/// Setting H, S or V only stores the number, and the ARGB channels stay unchanged until
		/// HSVToRGB is called. H is in degrees as produced by Color.GetHue, while S and V run from
		/// 0 to 1.
		/// </summary>
		public float H
		{
			get{
				return m_h;
			}
			set{
				m_h=value;
			}
		}
		private float m_s;
		public float S
		{
			get{
				return m_s;
			}
			set{
				m_s=value;
			}
		}
		private float m_v;
		public float V
		{
			get{
				return m_v;
			}
			set{
				m_v=value;
			}
		}
		public  int A
		{
			get{
				return BaseColor.A;
			}
		}
		public  int R
		{
			get{
				return BaseColor.R;
			}
		}
		public  int G
		{
			get{
				return BaseColor.G;
			}
		}
		public  int B
		{
			get{
				return BaseColor.B;
			}
		}


		/// <summary>
		/// A struct constructor must assign every field before calling an instance method, which is
		/// why the HSV fields are zeroed first; RGBToHSV then overwrites them from val.
		/// </summary>
		public MyColor(Color val) 
		{ 
			m_h=0.0f;
			m_s=0.0f;
			m_v=0.0f;
			BaseColor = val ;
			RGBToHSV(); 
		} 
 
		public MyColor(int R, int G, int B) 
		{ 
			m_h=0.0f;
			m_s=0.0f;
			m_v=0.0f;
			// BaseColor gets a placeholder for the same definite-assignment reason. FromArgb then
			// replaces it with alpha 255 and the given channels, and Color.FromArgb throws
			// ArgumentException if any channel is outside 0 to 255.
			BaseColor = new Color() ; 
			FromArgb(255, R, G, B) ; 
		} 
 
		public MyColor(int A, int R, int G, int B) 
		{ 
			m_h=0.0f;
			m_s=0.0f;
			m_v=0.0f;
			BaseColor = new Color() ; 
			FromArgb(A, R, G, B) ; 
		}

		/// <summary>
		/// argb is the packed AARRGGBB bit pattern, so any int is accepted; for example the pattern
		/// FF00FF00 gives A 255, R 0, G 255, B 0.
		/// </summary>
		public MyColor(int argb) 
		{ 
			m_h=0.0f;
			m_s=0.0f;
			m_v=0.0f;
			BaseColor = new Color() ;
			FromArgb(argb) ; 
		}
		
		public int ToArgb() 
		{
			return BaseColor.ToArgb() ;
		} 
		/// <summary>
		/// Each FromArgb overload replaces the stored color and then recomputes H, S and V, so the
		/// two forms agree after the call.
		/// </summary>
		public void FromArgb(int A, int R, int G, int B) 
		{ 
			
			BaseColor = Color.FromArgb(A, R, G, B) ;
			RGBToHSV() ;
		}
		public void FromArgb(int R, int G, int B) 
		{ 
			BaseColor = Color.FromArgb(R, G, B) ;
			RGBToHSV() ;
		}
		public void FromArgb(int argb) 
		{
			BaseColor = Color.FromArgb(argb) ;
			RGBToHSV() ;
		}

		/// <summary>
		/// Composites col2 over col1 using col2's alpha and returns an opaque result. Each channel
		/// is col2 times A/255 plus col1 times (255 - A)/255, using integer division. The local
		/// names are shifted against the channels (r holds blue, g red, b green), and the
		/// constructor's argument order puts them back, so R blends with R. Example: col1 R 0 and
		/// col2 R 200 with A 128 give (200*128 + 127*0)/255 = 100.
		/// </summary>
		public static MyColor Mix(MyColor col1,MyColor col2)
		{
			int a = 255;
            int r = (col2.B * col2.A + (255 - col2.A) * col1.B) / 255;
            int g = (col2.R * col2.A + (255 - col2.A) * col1.R) / 255;
            int b = (col2.G * col2.A + (255 - col2.A) * col1.G) / 255;
            return new MyColor(a, g, b, r);
		}

	/// <summary>
	/// Converting a Color builds a new MyColor, so HSV is computed at every conversion, including
	/// each read of a named color below.
	/// </summary>
	public static implicit operator MyColor(Color col)
	{
		return new MyColor(col);
	}

	/// <summary>
	/// Returns the stored ARGB only, so H, S or V edits not applied through HSVToRGB are not
	/// carried over.
	/// </summary>
	public static implicit operator Color(MyColor col)
	{
		return col.BaseColor;
	}

		/// <summary>
		/// Equality compares the four ARGB channels and ignores H, S and V, so values whose
		/// channels match compare equal even when their HSV fields differ.
		/// </summary>
		public static bool operator==(MyColor p1, MyColor p2) 
		{ 
			if ((((p1.A == p2.A) && (p1.R == p2.R)) && (p1.G == p2.G)) && (p1.B == p2.B))
			{ 
				return true; 
			} 
			return false; 
		} 
 
		public static bool operator!=(MyColor p1, MyColor p2) 
		{ 
			if (p1 == p2)
			{ 
				return false; 
			} 
			
			return true; 
		} 
 
		/// <summary>
		/// Scales R, G and B by Brightness and keeps alpha. Results are truncated toward zero and
		/// not clamped, so a product above 255 or below 0 makes the constructor throw. Example: R
		/// 200 times 0.5 gives 100, while 200 times 1.5 gives 300 and throws.
		/// </summary>
		public static MyColor operator *(MyColor p1, float Brightness) 
		{ 
			int ARGB_a = p1.A ;
			int ARGB_r = (int)(p1.R * Brightness) ;
			int ARGB_g = (int)(p1.G * Brightness) ;
			int ARGB_b = (int)(p1.B * Brightness) ;
			
			MyColor ret=new MyColor( ARGB_a, ARGB_r, ARGB_g, ARGB_b);
			return ret;
		} 
 
		/// <summary>
		/// Adds the two colors channel by channel, alpha included, and clamps each sum to 0..255.
		/// For example, R 200 plus R 100 gives 255, and two colors with alpha 128 give alpha 255.
		/// </summary>
		public static MyColor operator +(MyColor p1, MyColor p2) 
		{ 
			int ARGB_a = (int)Math.Max(0, Math.Min(255, p1.A + p2.A  )) ;
			int ARGB_r = (int)Math.Max(0, Math.Min(255, p1.R + p2.R   )) ;
			int ARGB_g = (int)Math.Max(0, Math.Min(255, p1.G + p2.G  )) ;
			int ARGB_b = (int)Math.Max(0, Math.Min(255, p1.B + p2.B )) ;
			
			MyColor ret=new MyColor( ARGB_a, ARGB_r, ARGB_g, ARGB_b);
			return ret;
		} 
 
		//<summary> 
		//RGB色彩模式转换为HSV色彩模式 
		//</summary> 
		private void RGBToHSV() 
		{ 
			// Hue comes from Color.GetHue in degrees from 0 to 360. Saturation is computed here
			// rather than with Color.GetSaturation, because that method returns the HSL form,
			// while this code uses the max-relative HSV form.
			m_h = BaseColor.GetHue() ; 
			
			int max = Math.Max(BaseColor.R, Math.Max(BaseColor.G, BaseColor.B)) ;
			int min = Math.Min(BaseColor.R, Math.Min(BaseColor.G, BaseColor.B)) ;
			m_v = max / 255f ;
			
			// For black, max is 0, so saturation is set to 0 instead of dividing by zero. Example:
			// (200, 100, 50) gives V = 200/255 ≈ 0.784 and S = 150/200 = 0.75.
			m_s = max == 0 ? 0f : (max - min) / (float)max ;
		} 
 
		//<summary> 
		//HSV色彩模式转换为RGB色彩模式 
		//</summary> 
		public void HSVToRGB() 
		{
		
		  	// Scales V to 0..255 on the field itself, so after this call V, and H below, hold the
		  	// scaled numbers rather than 0..1 and degrees. S and V must be within 0 to 1, or
		  	// Color.FromArgb throws for channels outside 0..255.
		  	m_v *= 255;
		    
		        // Zero saturation is grey: all three channels take V, and the hue is not
		        // consulted.
		        if (m_s == 0.0F)
		        {
		            this.BaseColor = Color.FromArgb(A, (int)m_v, (int)m_v, (int)m_v);
		            
		        }
		        else
		        {
		        // Negative hues are raised by whole turns so the modulo yields 0 up to 360.
		        // Dividing by 60 gives a sector from 0 to just under 6, so nFlat is 0 to 5 and the
		        // switch covers each case.
		        while( m_h<0  )
		        {
		        	m_h += 360F;
		        }
		        m_h = (m_h % 360) / 60;
		            
		            int nFlat = (int)m_h;
		            
		            // f is the position within the sector, and p, q and t are the low, falling and
		            // rising channel levels. Example: H 120, S 1, V 0.5 gives V 127.5, sector 2, f
		            // 0, p 0 and t 0, so case 2 yields (0, 127, 0).
		            float f = m_h - nFlat;
		            float p = (float)(m_v * (1 - m_s));
		            float q = (float)(m_v * (1 - m_s * f));
		            float t = (float)(m_v * (1 - m_s * (1 - f)));
		            float m_r = 0f, m_g = 0f, m_b = 0f;
		            
		            switch (nFlat)
		            {
		                case 0:
		                    m_r = m_v;
		                    m_g = t;
		                    m_b = p;
		                    break;
		                    
		                case 1:
		                    m_r = q;
		                    m_g = m_v;
		                    m_b = p;
		                    break;
		                    
		                case 2:
		                    m_r = p;
		                    m_g = m_v;
		                    m_b = t;
		                    break;
		                    
		                case 3:
		                    m_r = p;
		                    m_g = q;
		                    m_b = m_v;
		                    break;
		                    
		                case 4:
		                    m_r = t;
		                    m_g = p;
		                    m_b = m_v;
		                    break;
		                    
		                case 5:
		                    m_r = m_v;
		                    m_g = p;
		                    m_b = q;
		                    break;
		            }
		            
		            // The float channels are truncated toward zero, and alpha is kept from the
		            // previous color.
		            BaseColor = Color.FromArgb(A, (int)m_r, (int)m_g, (int)m_b);
		            
		        }
		} 
 
		//<summary> 
		//返回MyColor的字符串形式 
		//</summary> 
		public override string ToString() 
		{ 
			// The output is Color's own text, so it shows the ARGB channels or a known name but
			// not H, S or V.
			return BaseColor.ToString();
		} 
		
		 
		//<summary> 
		//将符合指定格式的字符串分析成MyColor,失败则返回(0,0,0,0)。可接受的格式包括: 
		//1. "A,R,G,B" 
		//2. "R,G,B" 
		//3. "ARGB" 
		//</summary> 
		//<param name="str">要分析的字符串</param> 
		public static MyColor Parse(string str) {
		
			// Starts from transparent black (all channels 0). That value is returned when the part
			// count is not 1, 3 or 4, or when any part fails to parse as a decimal integer.
			MyColor retcolor=new MyColor(0,0,0,0) ; 
			int ARGB;
			int r;
			int g;
			int b;
			string[] array;
			array=str.Split(',') ;
			// Three parts are read as R,G,B with alpha 255, and four parts as A,R,G,B. The numbers
			// are parsed but not range-checked, so a part such as 300 makes the constructor throw
			// instead of falling back to the default.
			if(array.Length  == 3 )
			{
				if(int.TryParse(array[0],out r) &&  int.TryParse(array[1],out g) && int.TryParse(array[2],out b) ){
				
					retcolor=new MyColor(r,g,b); 
					}
			}else if(array.Length==4)
			{
				if(int.TryParse(array[0],out ARGB) && int.TryParse(array[1],out r) &&  int.TryParse(array[2],out g) && int.TryParse(array[3],out b) ){
				
					retcolor=new MyColor(ARGB,r,g,b); 
					}
			}else if(array.Length==1){
				// A single part is a decimal packed ARGB value, not hex; for example -16776961
				// gives opaque blue.
				if(int.TryParse(array[0],out ARGB)){
					retcolor=new MyColor(ARGB); 
				}
			}
			return retcolor;
		} 

		#region STATIC

		/// <summary>
		/// These factories go through Color.FromArgb and the Color conversion, so they validate
		/// like the constructors and also compute HSV.
		/// </summary>
		public static MyColor FromARGB(int r, int g, int b)
		{
			return (MyColor)Color.FromArgb(r, g, b);
		}
		public static MyColor FromARGB(int a, int r, int g, int b)
		{
			return (MyColor)Color.FromArgb(a, r, g, b);
		}

		/// <summary>
		/// Keeps the RGB of Basecolor and replaces only its alpha.
		/// </summary>
		public static MyColor FromARGB(int a, MyColor Basecolor)
		{
			return (MyColor)Color.FromArgb(a, (Color)Basecolor);
		}



		/// <summary>
		/// Each named color is converted on every read, producing a fresh MyColor with its HSV
		/// computed; FromString finds these properties by name through reflection.
		/// </summary>
		public static MyColor AliceBlue
		{
			get { return (MyColor)Color.AliceBlue; }
		}

		public static MyColor AntiqueWhite
		{
			get { return (MyColor)Color.AntiqueWhite; }
		}

		public static MyColor Aqua
		{
			get { return (MyColor)Color.Aqua; }
		}

		public static MyColor Aquamarine
		{
			get { return (MyColor)Color.Aquamarine; }
		}

		public static MyColor Azure
		{
			get { return (MyColor)Color.Azure; }
		}

		public static MyColor Beige
		{
			get { return (MyColor)Color.Beige; }
		}

		public static MyColor Bisque
		{
			get { return (MyColor)Color.Bisque; }
		}

		public static MyColor Black
		{
			get { return (MyColor)Color.Black; }
		}

		public static MyColor BlanchedAlmond
		{
			get { return (MyColor)Color.BlanchedAlmond; }
		}

		public static MyColor Blue
		{
			get { return (MyColor)Color.Blue; }
		}

		public static MyColor BlueViolet
		{
			get { return (MyColor)Color.BlueViolet; }
		}

		public static MyColor Brown
		{
			get { return (MyColor)Color.Brown; }
		}

		public static MyColor BurlyWood
		{
			get { return (MyColor)Color.BurlyWood; }
		}

		public static MyColor CadetBlue
		{
			get { return (MyColor)Color.CadetBlue; }
		}

		public static MyColor Chartreuse
		{
			get { return (MyColor)Color.Chartreuse; }
		}

		public static MyColor Chocolate
		{
			get { return (MyColor)Color.Chocolate; }
		}

		public static MyColor Coral
		{
			get { return (MyColor)Color.Coral; }
		}

		public static MyColor CornflowerBlue
		{
			get { return (MyColor)Color.CornflowerBlue; }
		}

		public static MyColor Cornsilk
		{
			get { return (MyColor)Color.Cornsilk; }
		}

		public static MyColor Crimson
		{
			get { return (MyColor)Color.Crimson; }
		}

		public static MyColor Cyan
		{
			get { return (MyColor)Color.Cyan; }
		}

		public static MyColor DarkBlue
		{
			get { return (MyColor)Color.DarkBlue; }
		}

		public static MyColor DarkCyan
		{
			get { return (MyColor)Color.DarkCyan; }
		}

		public static MyColor DarkGoldenrod
		{
			get { return (MyColor)Color.DarkGoldenrod; }
		}

		public static MyColor DarkGray
		{
			get { return (MyColor)Color.DarkGray; }
		}

		public static MyColor DarkGreen
		{
			get { return (MyColor)Color.DarkGreen; }
		}

		public static MyColor DarkKhaki
		{
			get { return (MyColor)Color.DarkKhaki; }
		}

		public static MyColor DarkMagenta
		{
			get { return (MyColor)Color.DarkMagenta; }
		}

		public static MyColor DarkOliveGreen
		{
			get { return (MyColor)Color.DarkOliveGreen; }
		}

		public static MyColor DarkOrange
		{
			get { return (MyColor)Color.DarkOrange; }
		}

		public static MyColor DarkOrchid
		{
			get { return (MyColor)Color.DarkOrchid; }
		}

		public static MyColor DarkRed
		{
			get { return (MyColor)Color.DarkRed; }
		}

		public static MyColor DarkSalmon
		{
			get { return (MyColor)Color.DarkSalmon; }
		}

		public static MyColor DarkSeaGreen
		{
			get { return (MyColor)Color.DarkSeaGreen; }
		}

		public static MyColor DarkSlateBlue
		{
			get { return (MyColor)Color.DarkSlateBlue; }
		}

		public static MyColor DarkSlateGray
		{
			get { return (MyColor)Color.DarkSlateGray; }
		}

		public static MyColor DarkTurquoise
		{
			get { return (MyColor)Color.DarkTurquoise; }
		}

		public static MyColor DarkViolet
		{
			get { return (MyColor)Color.DarkViolet; }
		}

		public static MyColor DeepPink
		{
			get { return (MyColor)Color.DeepPink; }
		}

		public static MyColor DeepSkyBlue
		{
			get { return (MyColor)Color.DeepSkyBlue; }
		}

		public static MyColor DimGray
		{
			get { return (MyColor)Color.DimGray; }
		}

		public static MyColor DodgerBlue
		{
			get { return (MyColor)Color.DodgerBlue; }
		}

		public static MyColor Firebrick
		{
			get { return (MyColor)Color.Firebrick; }
		}

		public static MyColor FloralWhite
		{
			get { return (MyColor)Color.FloralWhite; }
		}

		public static MyColor ForestGreen
		{
			get { return (MyColor)Color.ForestGreen; }
		}

		public static MyColor Fuchsia
		{
			get { return (MyColor)Color.Fuchsia; }
		}

		public static MyColor Gainsboro
		{
			get { return (MyColor)Color.Gainsboro; }
		}

		public static MyColor GhostWhite
		{
			get { return (MyColor)Color.GhostWhite; }
		}

		public static MyColor Gold
		{
			get { return (MyColor)Color.Gold; }
		}

		public static MyColor Goldenrod
		{
			get { return (MyColor)Color.Goldenrod; }
		}

		public static MyColor Gray
		{
			get { return (MyColor)Color.Gray; }
		}

		public static MyColor Green
		{
			get { return (MyColor)Color.Green; }
		}

		public static MyColor GreenYellow
		{
			get { return (MyColor)Color.GreenYellow; }
		}

		public static MyColor Honeydew
		{
			get { return (MyColor)Color.Honeydew; }
		}

		public static MyColor HotPink
		{
			get { return (MyColor)Color.HotPink; }
		}

		public static MyColor IndianRed
		{
			get { return (MyColor)Color.IndianRed; }
		}

		public static MyColor Indigo
		{
			get { return (MyColor)Color.Indigo; }
		}

		public static MyColor Ivory
		{
			get { return (MyColor)Color.Ivory; }
		}

		public static MyColor Khaki
		{
			get { return (MyColor)Color.Khaki; }
		}

		public static MyColor Lavender
		{
			get { return (MyColor)Color.Lavender; }
		}

		public static MyColor LavenderBlush
		{
			get { return (MyColor)Color.LavenderBlush; }
		}

		public static MyColor LawnGreen
		{
			get { return (MyColor)Color.LawnGreen; }
		}

		public static MyColor LemonChiffon
		{
			get { return (MyColor)Color.LemonChiffon; }
		}

		public static MyColor LightBlue
		{
			get { return (MyColor)Color.LightBlue; }
		}

		public static MyColor LightCoral
		{
			get { return (MyColor)Color.LightCoral; }
		}

		public static MyColor LightCyan
		{
			get { return (MyColor)Color.LightCyan; }
		}

		public static MyColor LightGoldenrodYellow
		{
			get { return (MyColor)Color.LightGoldenrodYellow; }
		}

		public static MyColor LightGray
		{
			get { return (MyColor)Color.LightGray; }
		}

		public static MyColor LightGreen
		{
			get { return (MyColor)Color.LightGreen; }
		}

		public static MyColor LightPink
		{
			get { return (MyColor)Color.LightPink; }
		}

		public static MyColor LightSalmon
		{
			get { return (MyColor)Color.LightSalmon; }
		}

		public static MyColor LightSeaGreen
		{
			get { return (MyColor)Color.LightSeaGreen; }
		}

		public static MyColor LightSkyBlue
		{
			get { return (MyColor)Color.LightSkyBlue; }
		}

		public static MyColor LightSlateGray
		{
			get { return (MyColor)Color.LightSlateGray; }
		}

		public static MyColor LightSteelBlue
		{
			get { return (MyColor)Color.LightSteelBlue; }
		}

		public static MyColor LightYellow
		{
			get { return (MyColor)Color.LightYellow; }
		}

		public static MyColor Lime
		{
			get { return (MyColor)Color.Lime; }
		}

		public static MyColor LimeGreen
		{
			get { return (MyColor)Color.LimeGreen; }
		}

		public static MyColor Linen
		{
			get { return (MyColor)Color.Linen; }
		}

		public static MyColor Magenta
		{
			get { return (MyColor)Color.Magenta; }
		}

		public static MyColor Maroon
		{
			get { return (MyColor)Color.Maroon; }
		}

		public static MyColor MediumAquamarine
		{
			get { return (MyColor)Color.MediumAquamarine; }
		}

		public static MyColor MediumBlue
		{
			get { return (MyColor)Color.MediumBlue; }
		}

		public static MyColor MediumOrchid
		{
			get { return (MyColor)Color.MediumOrchid; }
		}

		public static MyColor MediumPurple
		{
			get { return (MyColor)Color.MediumPurple; }
		}

		public static MyColor MediumSeaGreen
		{
			get { return (MyColor)Color.MediumSeaGreen; }
		}

		public static MyColor MediumSlateBlue
		{
			get { return (MyColor)Color.MediumSlateBlue; }
		}

		public static MyColor MediumSpringGreen
		{
			get { return (MyColor)Color.MediumSpringGreen; }
		}

		public static MyColor MediumTurquoise
		{
			get { return (MyColor)Color.MediumTurquoise; }
		}

		public static MyColor MediumVioletRed
		{
			get { return (MyColor)Color.MediumVioletRed; }
		}

		public static MyColor MidnightBlue
		{
			get { return (MyColor)Color.MidnightBlue; }
		}

		public static MyColor MintCream
		{
			get { return (MyColor)Color.MintCream; }
		}

		public static MyColor MistyRose
		{
			get { return (MyColor)Color.MistyRose; }
		}

		public static MyColor Moccasin
		{
			get { return (MyColor)Color.Moccasin; }
		}

		public static MyColor NavajoWhite
		{
			get { return (MyColor)Color.NavajoWhite; }
		}

		public static MyColor Navy
		{
			get { return (MyColor)Color.Navy; }
		}

		public static MyColor OldLace
		{
			get { return (MyColor)Color.OldLace; }
		}

		public static MyColor Olive
		{
			get { return (MyColor)Color.Olive; }
		}

		public static MyColor OliveDrab
		{
			get { return (MyColor)Color.OliveDrab; }
		}

		public static MyColor Orange
		{
			get { return (MyColor)Color.Orange; }
		}

		public static MyColor OrangeRed
		{
			get { return (MyColor)Color.OrangeRed; }
		}

		public static MyColor Orchid
		{
			get { return (MyColor)Color.Orchid; }
		}

		public static MyColor PaleGoldenrod
		{
			get { return (MyColor)Color.PaleGoldenrod; }
		}

		public static MyColor PaleGreen
		{
			get { return (MyColor)Color.PaleGreen; }
		}

		public static MyColor PaleTurquoise
		{
			get { return (MyColor)Color.PaleTurquoise; }
		}

		public static MyColor PaleVioletRed
		{
			get { return (MyColor)Color.PaleVioletRed; }
		}

		public static MyColor PapayaWhip
		{
			get { return (MyColor)Color.PapayaWhip; }
		}

		public static MyColor PeachPuff
		{
			get { return (MyColor)Color.PeachPuff; }
		}

		public static MyColor Peru
		{
			get { return (MyColor)Color.Peru; }
		}

		public static MyColor Pink
		{
			get { return (MyColor)Color.Pink; }
		}

		public static MyColor Plum
		{
			get { return (MyColor)Color.Plum; }
		}

		public static MyColor PowderBlue
		{
			get { return (MyColor)Color.PowderBlue; }
		}

		public static MyColor Purple
		{
			get { return (MyColor)Color.Purple; }
		}

		public static MyColor Red
		{
			get { return (MyColor)Color.Red; }
		}

		public static MyColor RosyBrown
		{
			get { return (MyColor)Color.RosyBrown; }
		}

		public static MyColor RoyalBlue
		{
			get { return (MyColor)Color.RoyalBlue; }
		}

		public static MyColor SaddleBrown
		{
			get { return (MyColor)Color.SaddleBrown; }
		}

		public static MyColor Salmon
		{
			get { return (MyColor)Color.Salmon; }
		}

		public static MyColor SandyBrown
		{
			get { return (MyColor)Color.SandyBrown; }
		}

		public static MyColor SeaGreen
		{
			get { return (MyColor)Color.SeaGreen; }
		}

		public static MyColor SeaShell
		{
			get { return (MyColor)Color.SeaShell; }
		}

		public static MyColor Sienna
		{
			get { return (MyColor)Color.Sienna; }
		}

		public static MyColor Silver
		{
			get { return (MyColor)Color.Silver; }
		}

		public static MyColor SkyBlue
		{
			get { return (MyColor)Color.SkyBlue; }
		}

		public static MyColor SlateBlue
		{
			get { return (MyColor)Color.SlateBlue; }
		}

		public static MyColor SlateGray
		{
			get { return (MyColor)Color.SlateGray; }
		}

		public static MyColor Snow
		{
			get { return (MyColor)Color.Snow; }
		}

		public static MyColor SpringGreen
		{
			get { return (MyColor)Color.SpringGreen; }
		}

		public static MyColor SteelBlue
		{
			get { return (MyColor)Color.SteelBlue; }
		}

		public static MyColor Tan
		{
			get { return (MyColor)Color.Tan; }
		}

		public static MyColor Teal
		{
			get { return (MyColor)Color.Teal; }
		}

		public static MyColor Thistle
		{
			get { return (MyColor)Color.Thistle; }
		}

		public static MyColor Tomato
		{
			get { return (MyColor)Color.Tomato; }
		}

		public static MyColor Transparent
		{
			get { return (MyColor)Color.Transparent; }
		}

		public static MyColor Turquoise
		{
			get { return (MyColor)Color.Turquoise; }
		}

		public static MyColor Violet
		{
			get { return (MyColor)Color.Violet; }
		}

		public static MyColor Wheat
		{
			get { return (MyColor)Color.Wheat; }
		}

		public static MyColor White
		{
			get { return (MyColor)Color.White; }
		}

		public static MyColor WhiteSmoke
		{
			get { return (MyColor)Color.WhiteSmoke; }
		}

		public static MyColor Yellow
		{
			get { return (MyColor)Color.Yellow; }
		}

		public static MyColor YellowGreen
		{
			get { return (MyColor)Color.YellowGreen; }
		}

		/// <summary>
		/// Converts the string color names to its equivalent MyColor.
		/// </summary>
		public static MyColor FromString(MyColor defaultColor, string colorName = null)
		{
			MyColor color = defaultColor;
			int argb;

			// A null or empty name returns defaultColor unchanged.
			if (!string.IsNullOrEmpty(colorName))
			{
				// Hex is tried first and read as packed ARGB. For example, FFFF0000 parses to a
				// negative int that is opaque red, while a six-digit value such as FF0000 has
				// alpha 0.
				if (int.TryParse(colorName, System.Globalization.NumberStyles.HexNumber, CultureInfo.InvariantCulture, out argb))
				{
					color = new MyColor(argb);
				}
				else
				{
					Type colorType = typeof(MyColor);
					// Any other text is looked up as a public static property of this struct. The
					// match is case-sensitive because IgnoreCase is not set, and a name with no
					// such property makes InvokeMember throw rather than return defaultColor.
					color = (MyColor)colorType.InvokeMember(colorName,
											System.Reflection.BindingFlags.GetProperty |
											System.Reflection.BindingFlags.Static |
											System.Reflection.BindingFlags.Public,
											null, null, null);
				}
			}

			return color;
		}

		#endregion
		
	}
}
