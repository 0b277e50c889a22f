/*
 * An HSV colour with the hue in degrees and the other channels on 0–1 scales. It converts from a
 * Unity Color and back again; greys and black get saturation 0 and hue -1.
 */
using System;
using UnityEngine;

class ColorHSV {
	public float h, s, v, a;
	
	public ColorHSV(float h, float s, float v) {
		this.h = h;
		this.s = s;
		this.v = v;
		this.a = 1;
	}
	
	public ColorHSV(float h, float s, float v, float a) {
		this.h = h;
		this.s = s;
		this.v = v;
		this.a = a;
	}
	
	public ColorHSV(Color color) {
		a = color.a;
		float min_RGB = Mathf.Min(Mathf.Min(color.r, color.g), color.b);
		float max_RGB = Mathf.Max(Mathf.Max(color.r, color.g), color.b);
		float dRGB = max_RGB - min_RGB;
		
		v = max_RGB;
		
		if(!Mathf.Approximately(max_RGB, 0f)) {
			s = dRGB / max_RGB;
		} else {
			s = 0;
			h = -1;
			return;
		}
		
		if(Mathf.Approximately(min_RGB, max_RGB)) {
			v = max_RGB;
			s = 0;
			h = -1;
			return;
		}
		
		// The hue sector depends on which channel is largest; the result is scaled to degrees, and
		// negative values wrap by adding 360.
		if(color.r == max_RGB) {
			h = (color.g - color.b) / dRGB;
		} else if(color.g == max_RGB){
			h = 2 + (color.b - color.r) / dRGB;
		} else {
			h = 4 + (color.r - color.g) / dRGB;
		}
		
		h *= 60;
		
		if(h < 0) {
			h = h + 360;
		}
	}
	
	public Color ToColor() {
		if(s == 0) {
			return new Color(v, v, v, a);
		}
		
		// The sector index picks which channels get v, p1, p2 or p3. For example, h = 290 gives
		// 4.83, so i = 4 and f = 0.83, and red becomes p3, green p1 and blue v.
		float tempH = h / 60f;
		int i = (int)Mathf.Floor(tempH);
		float f = tempH - i;
		
		float p = v;
		float p1 = p * (1 - s);
		float p2 = p * (1 - s * f);
		float p3 = p * (1 - s * (1 - f));
		
		Color outColor = new Color(0, 0, 0, a);
		switch(i) {
		case 0:
			outColor.r = p;
			outColor.g = p3;
			outColor.b = p1;
			break;
		case 1:
			outColor.r = p2;
			outColor.g = p;
			outColor.b = p1;
			break;
		case 2:
			outColor.r = p1;
			outColor.g = p;
			outColor.b = p3;
			break;
		case 3:
			outColor.r = p1;
			outColor.g = p2;
			outColor.b = p;
			break;
		case 4:
			outColor.r = p3;
			outColor.g = p1;
			outColor.b = p;
			break;
		default:
			outColor.r = p;
			outColor.g = p1;
			outColor.b = p2;
			break;
		}
		return outColor;
	}
	
	public override string ToString() {
		return String.Format("h: {0:0.00}, s: {1:0.00}, v: {2:0.00}, a: {3:0.00}", h, s, v, a);
	}
}
