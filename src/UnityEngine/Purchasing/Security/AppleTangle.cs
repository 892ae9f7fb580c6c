/*
 * Holds a fixed byte table and two parameters, and hands all three to a shared static helper
 * whenever Data is called, returning that helper's output. The bytes are decoded from Base64 once,
 * when the class is first used.
 */
using UnityEngine;
using System;

namespace UnityEngine.Purchasing.Security {
	public class AppleTangle
	{
		private static byte[] data = Convert.FromBase64String("kf8ZSPjywLfhj6C5vOqinLunj6mJJvOSxwhSMyRjTMgkTcltyI/wfsD+FydGbnXZI5vUrm8cBFuklXygzd7cy9bc2p/My97L2tLa0cvMkY+Qjz58ubeUub66uri9vY8+CaU+DJmPm7m86ru0rKL+z8/T2p/82s3LuFPChjw07J9sh3sOACXwtdRAlEPL19DN1svGjqmPq7m86ru8rLL+z9Hbn9zQ0dvWy9bQ0cyf0NmfyszauY+wubzqoqy+vkC7uo+8vr5Aj6Ld09qfzMve0dvezdufy9rN0syf3reUub66uri9vqmh18vLz8yFkJDIur+8Pb6wv489vrW9Pb6+v1suFrbFjz2+yY+xubzqorC+vkC7u7y9vptdVG4Iz2Cw+l6YdU7Sx1JYCqioFBzOLfjs6n4QkP4MR0Rcz3JZHPMIpAIs/ZutlXiwognyI+Hcd/Q/qI89uwSPPbwcH7y9vr29vr2Psrm2+sGg89TvKf42e8vdtK88/jiMNT4qIcWzG/g05GupiIx0e7DycavWbtuKnKr0quaiDCtISSMhcO8FfufvF2PBnYp1mmpmsGnUax2bnK5IHhPW2dbc3svW0NGf/srL19DN1svGjj+rlG/W+CvJtkFL1DKR/xlI+PLA09qf9tHckY6Zj5u5vOq7tKyi/s/L1tnW3N7L2p/dxp/e0cafz97Ny2aJwH446mYYJgaN/URnas4hwR7tz9Pan+3Q0Muf/P6Poaiyj4mPi42Tn9zazcvW2dbc3svan8/Q09bcxoKZ2J81jNVIsj1wYVQckEbs1eTbDo/nU+W7jTPXDDCiYdrMQNjh2gO5vOqisbupu6uUb9b4K8m2QUvUMqmPq7m86ru8rLL+z8/T2p/t0NDLt+GPPb6uubzqop+7Pb63jz2+u4+7uay96uyOrI+uubzqu7Wstf7Pz8jIkd7Pz9PakdzQ0pDez8/T2tzesrm2lTn3OUiyvr66ur+8Pb6+v+Pt2tPW3tHc2p/Q0Z/L19bMn9zazTSmNmFG9NNKuBSdj71Xp4FH77Zs9mfJIIyr2h7IK3aSvby+v74cPb6f3tHbn9zazcvW2dbc3svW0NGfz3/cjMhIhbiT6VRlsJ6xZQXMpvAKn/z+jz2+nY+yubaVOfc5SLK+vr6gOjw6pCaC+IhNFiT/MZNrDi+tZ+YYurbDqP/prqHLbAg0nIT4HGrQPb6/ubaVOfc5SNzbur6PPk2Plbmf0Nmfy9fan8vX2tGf3s/P09bc3pU59zlIsr6+urq/j92OtI+2ubzqsCKCTJT2l6V3QXEKBrFm4aNpdILYMLcLn0h0E5Of0M8JgL6PMwj8cAFLzCRRbduwdMbwi2cdgUbHQNR3CoUSS7Cxvy20Dp6pkctqg7Jk3amPrrm86ru1rLX+z8/T2p/20dyRjjDMPt95pOS2kC0NR/v3T9+HIapKxp/ezMzK0trMn97c3NrPy97R3NqgLmSh+O9UulLhxjuSVIkd6PPqU4qNjouPjInlqLKMio+Nj4aNjouPdqbNSuKxasDgJE2avAXqMPLisk7P09qf/NrNy9bZ1tzey9bQ0Z/+yoyJ5Y/djrSPtrm86ru5rL3q7I6s7xU1amVbQ2+2uIgPysqe");
		/// <summary>
		/// Passed unchanged, together with key, to the helper; Data never reads these values
		/// itself.
		/// </summary>
		private static int[] order = new int[] { 31,48,17,46,37,10,51,10,43,29,42,35,14,28,53,24,59,31,25,25,20,54,35,32,46,39,58,51,44,56,58,58,53,33,58,36,47,38,59,51,45,57,44,49,52,58,57,48,48,54,50,53,56,55,58,57,56,57,59,59,60 };
		private static int key = 191;

		/// <summary>
		/// Data checks this first and returns null when it is false, without touching the other
		/// fields.
		/// </summary>
		public static readonly bool IsPopulated = true;

		public static byte[] Data() {
			if (IsPopulated == false)
				return null;
			// Nothing is cached, so every call runs the helper again on the same inputs.
			return Obfuscator.DeObfuscate(data, order, key);
		}
	}
}
