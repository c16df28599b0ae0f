/*
 * Spells a whole number as Arabic words by recursion: each range emits its word and recurses on
 * the remainder, joining with " و " only when the remainder is non-zero. Negative input gets an
 * English prefix.
 */
using System;

public class NumberWordConverter

{
    public static String[] units = new String[] {
        "", "واحد", "إثنان", "ثلاثة", "أربعة", "خمسة", "ستة", "سبعة", "ثمانية", "تسعة", "عشرة", "إحدى عشر", "إثنا عشر", "ثلاثة عشر", "أربعة عشر", "خمسة عشر", "ستة عشر", "سبعة عشر", "ثمانية عشر", "تسعة عشر" };
    public static String[] tens = new String[] {
        "", "", "عشرون", "ثلاثون", "أربعون", "خمسون", "ستون", "سبعون", "ثمانون", "تسعون"};
    public static String[] tens_100 = new String[] {
        "", "مائة", "مائتان", "ثلاثمائة", "أربعمائة", "خمسمائة", "ستمائة", "سبعمائة", "ثمانمائة", "تسعمائة"};

   
    public static String convert(double n)

    {

        if (n < 0)

            return "minus " + convert(-n);

        if (n < 20)

            return units[(int)n];



        if (n < 100)

            return units[(int)(n % 10)] + (((int)n % 10 != 0) ? " و " : "") + tens[(int)n / 10];



        if (n < 1000)

            return tens_100[(int)(n / 100)] + (((int)n % 100 != 0) ? " و " : "") + convert(n % 100);



        if (n < 1000000)

        {
            // One thousand and two thousand use fixed words: 2500 gives the two-thousand word, " و
            // ", then convert(500).
            if (n >= 2000 && n < 3000) return " ألفين" + (((int)n % 1000 !=0) ? " و " : "") + convert(n % 1000);
            if (n >= 1000 && n < 2000) return " ألف" + (((int)n % 1000 !=0) ? " و " : "") + convert(n % 1000);
            // n / 1000 keeps its fraction, but indexes are cast to int: 5500 gives convert(5.5),
            // which is units[5].
            return convert(n / 1000) + " ألف" + (((int)n % 1000 !=0) ? " و " : "") + convert(n % 1000);

        }



        if (n < 1000000000)

        {
            if (n >= 1000000 && n < 2000000) return " مليون" + (((int)n % 1000000 != 0) ? " و " : "") + convert(n % 1000000);
            if (n >= 2000000 && n < 3000000) return " مليونين" + (((int)n % 1000000 !=0) ? " و " : "") + convert(n % 1000000);
            return convert(n / 1000000) + " مليون" + (((int)n % 1000000 !=0) ? " و " : "") + convert(n % 1000000);

        }

        return convert(n / 1000000000) + " مليار" + (((long)n % 1000000000 !=0) ? " و " : "") + convert(n % 1000000000);

    }

}
