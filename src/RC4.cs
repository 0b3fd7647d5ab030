/*
 * Implements the RC4 stream cipher: the constructor scrambles a 256-byte permutation S with the
 * key, and keyItem then draws one keystream byte at a time, advancing x, y and S. Encode XORs the
 * data with that keystream, so a message is recovered by a fresh instance built from the same key
 * that is given the bytes in the same order.
 */
using UnityEngine;
using System.Linq;

public class RC4
{
	int x;
	int y;
	byte[] S = new byte[256];

	public RC4(byte[] key)
	{
		// An empty key makes i % keyLen divide by zero and throw.
		int keyLen = key.Length;

		for (int i = 0; i < 256; ++i)
		{
			this.S [i] = (byte)i;
		}

		int j = 0; 
		for (int i = 0; i < 256; ++i)
		{
			j = (j + this.S [i] + key [i % keyLen]) % 256;
			this.S.Swap (i, j);
		}
	}

	public byte[] Encode(byte[] dataB, int size)
	{
		// Take keeps only the first size bytes, or every byte when size exceeds the array.
		byte[] data = dataB.Take (size).ToArray();
		byte[] output = new byte[data.Length];

		for(int i = 0; i < data.Length; i++)
		{
			output[i] = (byte)(data[i] ^ this.keyItem ());
		}

		return output;
	}

	public byte[] Decode(byte[] dataB, int size)
	{
		return this.Encode (dataB, size);
	}

	private byte keyItem()
	{
		// x and y start at 0, so the first call uses S[1]; at 255, x wraps back to 0.
		x = (x + 1) % 256;
		y = (y + S [x]) % 256;
		S.Swap (x, y);

		return S [(S [x] + S [y]) % 256];
	}
}

static class SwapExt
{
	public static void Swap<T>(this T[] array, int index1, int index2)
	{
		T tmp = array[index1];
		array[index1] = array[index2];
		array[index2] = tmp;
	}
}
