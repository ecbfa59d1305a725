using System;

namespace Lzf
{
    /// LZF decompression (liblzf stream format): a control byte below 32 starts a run of control+1 literal bytes,
    /// else its top three bits give the length-2 (7: one more length byte follows) and the rest with the next byte
    /// the distance-1 back into the output to copy from.
    public class LZF
    {
        public int Decompress(byte[] input, int inputLength, uint inputOffset, byte[] output, int outputLength)
        {
            int inPos = (int)inputOffset;
            int outPos = 0;
            while (inPos < inputLength)
            {
                int ctrl = input[inPos++];
                if (ctrl < 32)
                {
                    ctrl++;
                    if (outPos + ctrl > outputLength)
                    {
                        return 0;
                    }
                    Buffer.BlockCopy(input, inPos, output, outPos, ctrl);
                    inPos += ctrl;
                    outPos += ctrl;
                }
                else
                {
                    int len = ctrl >> 5;
                    int reference = outPos - ((ctrl & 0x1f) << 8) - 1;
                    if (len == 7)
                    {
                        len += input[inPos++];
                    }
                    reference -= input[inPos++];
                    len += 2;
                    if (outPos + len > outputLength || reference < 0)
                    {
                        return 0;
                    }
                    while (len-- > 0)
                    {
                        output[outPos++] = output[reference++];
                    }
                }
            }
            return outPos;
        }
    }
}
