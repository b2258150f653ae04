/// <summary>
/// Computes eased values between a start and an end over a duration. Ease maps an EaseType to one
/// of the private curve methods and returns it as a Function delegate, which the caller invokes
/// with an EaseParams. Most curves cap Elapsed at Duration and turn it into a fraction of the
/// duration. They then shape that fraction and scale it by the change, EndValue minus StartValue,
/// before adding StartValue back. The in/out curves split time at the halfway point, and the bounce
/// curves reuse one another by building fresh EaseParams with start 0 and end equal to the change.
/// Only constants and static methods exist, so nothing carries over between calls.
/// </summary>
public class Interpolate
 {

	/// <summary>
	/// The switch covers every EaseType member; a value outside the enum, such as a cast integer,
	/// matches no case and null is returned, so invoking the result without a check would throw.
	/// </summary>
	public static Interpolate.Function Ease( Interpolate.EaseType easeType ){
		Interpolate.Function fun = null;
		switch( easeType ){
		case EaseType.Linear:
			fun = Linear;
			break;
		case EaseType.EaseInQuad:
			fun = EaseInQuad;
			break;
		case EaseType.EaseOutQuad:
			fun = EaseOutQuad;
			break;
		case EaseType.EaseInOutQuad:
			fun = EaseInOutQuad;
			break;
		case EaseType.EaseInCubic:
			fun = EaseInCubic;
			break;
		case EaseType.EaseOutCubic:
			fun = EaseOutCubic;
			break;
		case EaseType.EaseInOutCubic:
			fun = EaseInOutCubic;
			break;
		case EaseType.EaseInQuart:
			fun = EaseInQuart;
			break;
		case EaseType.EaseOutQuart:
			fun = EaseOutQuart;
			break;
		case EaseType.EaseInOutQuart:
			fun = EaseInOutQuart;
			break;
		case EaseType.EaseInQuint:
			fun = EaseInQuint;
			break;
		case EaseType.EaseOutQuint:
			fun = EaseOutQuint;
			break;
		case EaseType.EaseInOutQuint:
			fun = EaseInOutQuint;
			break;
		case EaseType.EaseInSine:
			fun = EaseInSine;
			break;
		case EaseType.EaseOutSine:
			fun = EaseOutSine;
			break;
		case EaseType.EaseInOutSine:
			fun = EaseInOutSine;
			break;
		case EaseType.EaseInExpo:
			fun = EaseInExpo;
			break;
		case EaseType.EaseOutExpo:
			fun = EaseOutExpo;
			break;
		case EaseType.EaseInOutExpo:
			fun = EaseInOutExpo;
			break;
		case EaseType.EaseInCirc:
			fun = EaseInCirc;
			break;
		case EaseType.EaseOutCirc:
			fun = EaseOutCirc;
			break;
		case EaseType.EaseInOutCirc:
			fun = EaseInOutCirc;
			break;
		case EaseType.EaseInBack:
			fun = EaseInBack;
			break;
		case EaseType.EaseOutBack:
			fun = EaseOutBack;
			break;
		case EaseType.EaseInOutBack:
			fun = EaseInOutBack;
			break;
		case EaseType.EaseInElastic:
			fun = EaseInElastic;
			break;
		case EaseType.EaseOutElastic:
			fun = EaseOutElastic;
			break;
		case EaseType.EaseInOutElastic:
			fun = EaseInOutElastic;
			break;
		case EaseType.EaseInBounce:
			fun = EaseInBounce;
			break;
		case EaseType.EaseOutBounce:
			fun = EaseOutBounce;
			break;
		case EaseType.EaseInOutBounce:
			fun = EaseInOutBounce;
			break;
		}
		return fun;
    }

	/// <summary>
	/// Overshoot amount for the back curves, giving roughly a 10% overshoot of the change;
	/// EaseInElastic also uses it as the initial value of its phase offset.
	/// </summary>
	public const float DefaultOvershoot	= 1.70158f;
	/// <summary>
	/// Multiplier applied to Overshoot only inside EaseInOutBack, turning 1.70158 into about
	/// 2.5949.
	/// </summary>
	private const float InOutOvershootMod = 1.525f;

	// linear interpolation (no easing)
	private static float Linear( EaseParams easeParams ){
		var v = easeParams.StartValue;
		var change = easeParams.EndValue - v;
		var tCurrentContinual = easeParams.Elapsed;
		var tTotal = easeParams.Duration;	
		var ret = 0f;
		// Capping Elapsed at Duration holds the result at EndValue once time runs out; e.g. start
		// 10, end 20, duration 4: elapsed 3 gives 0.75 → 17.5, and elapsed 6 is capped to 4 → 20.
		// Duration must be nonzero because it is the divisor here and in the other curves.
		tCurrentContinual = UnityEngine.Mathf.Min( tCurrentContinual, tTotal );		
		var delta = tCurrentContinual / tTotal;
		ret = delta* change + v;		
		return ret;
	}

	// quadratic easing in - accelerating from zero velocity
	private static float EaseInQuad( EaseParams easeParams ){
		var v = easeParams.StartValue;
		var change = easeParams.EndValue - v;
		var tCurrentContinual = easeParams.Elapsed;
		var tTotal = easeParams.Duration;	
		var ret = 0f;
		tCurrentContinual = UnityEngine.Mathf.Min( tCurrentContinual , tTotal );		
		var delta = tCurrentContinual / tTotal;
		// Squares the fraction; e.g. start 0, end 100, half the duration gives 0.25 → 25.
		ret = change * delta *delta + v;
		return ret;
	}

	// quadratic easing out - decelerating to zero velocity
	private static float EaseOutQuad( EaseParams easeParams ){
		var v = easeParams.StartValue;
		var change = easeParams.EndValue - v;
		var tCurrentContinual = easeParams.Elapsed;
		var tTotal = easeParams.Duration;	
		var ret = 0f;
		tCurrentContinual = UnityEngine.Mathf.Min( tCurrentContinual , tTotal );		
		var p = tCurrentContinual / tTotal;
		// Negated p(p−2) equals 1−(1−p)², the mirror of EaseInQuad; at p 0.5 this gives
		// −100·0.5·(−1.5) = 75 for a change of 100.
		ret = -change * p* (p-2f)+v;
		return ret;
	}
	
	// quadratic easing in/out - acceleration until halfway, then deceleration
	private static float EaseInOutQuad( EaseParams easeParams ){
		var v = easeParams.StartValue;
		var change = easeParams.EndValue - v;
		var tCurrentContinual = easeParams.Elapsed;
		var tTotal = easeParams.Duration;	
		var tCurrent = 0f;
		var tRet = 0f;
		
		tCurrentContinual = UnityEngine.Mathf.Min( tCurrentContinual , tTotal );		
		// Time is measured in half-durations, so tCurrent runs 0..2 and the branch below splits at
		// the midpoint.
		tCurrent = tCurrentContinual / (tTotal * 0.5f );
		
		if ( tCurrent < 1 ){
			tRet = change * 0.5f * tCurrent * tCurrent + v;
		}else{
			tCurrent--;
			// After shifting into 0..1, the second half mirrors the first; e.g. change 100 at
			// three quarters of the duration: tCurrent 1.5 → 0.5, 0.5·(−1.5)−1 = −1.75, and
			// −50·(−1.75) = 87.5.
			tRet = -(change * 0.5f) * (tCurrent * (tCurrent-2f) - 1f) + v;
		}
		
		return tRet;
	}

	// cubic easing in - accelerating from zero velocity
	private static float EaseInCubic( EaseParams easeParams ){
		var v = easeParams.StartValue;
		var change = easeParams.EndValue - easeParams.StartValue;
		var tCurrentContinual = easeParams.Elapsed;
		var tTotal = easeParams.Duration;	
		var ret = 0f;
		
		tCurrentContinual = UnityEngine.Mathf.Min( tCurrentContinual , tTotal );		
		var tCurrent = tCurrentContinual / tTotal;
		
		// Half the duration with change 100 gives 0.125 → 12.5.
		ret = change * tCurrent * tCurrent * tCurrent + v;
		return ret;
	}

	// cubic easing out - decelerating to zero velocity
	private static float EaseOutCubic( EaseParams easeParams ){
		var v = easeParams.StartValue;
		var change = easeParams.EndValue - easeParams.StartValue;
		var tCurrentContinual = easeParams.Elapsed;
		var tTotal = easeParams.Duration;
		var tRet = 0f;
		var tCurrent = 0f;
		
		tCurrentContinual = UnityEngine.Mathf.Min( tCurrentContinual , tTotal );		
		tCurrent = tCurrentContinual / tTotal;
		
		// Shifting tCurrent into −1..0 makes the cube approach 0 at the end, so the result reaches
		// change plus v; halfway gives (−0.125+1)·100 = 87.5.
		tCurrent--;
		tRet = change * ( tCurrent * tCurrent * tCurrent + 1f ) + v;
		
		return tRet;
	}

	// cubic easing in/out - acceleration until halfway, then deceleration
	private static float EaseInOutCubic( EaseParams easeParams ){
		var v = easeParams.StartValue;
		var change = easeParams.EndValue - v;
		var tCurrentContinual = easeParams.Elapsed;
		var tTotal = easeParams.Duration;	
		var tCurrent = 0f;
		var tRet = 0f;

		tCurrentContinual = UnityEngine.Mathf.Min( tCurrentContinual , tTotal );		
		tCurrent = tCurrentContinual / (tTotal * 0.5f );
		
		if ( tCurrent < 1 ){
			tRet = change * 0.5f * tCurrent * tCurrent * tCurrent + v;
		}else{
			// The second half shifts tCurrent from 1..2 to −1..0; at three quarters −0.5 gives
			// (−0.125+2)·50 = 93.75 for change 100.
			tCurrent -= 2f;
			tRet = change * 0.5f * ( tCurrent * tCurrent * tCurrent + 2f ) + v;
		}
		return tRet;
	}

	// quartic easing in - accelerating from zero velocity
	private static float EaseInQuart( EaseParams easeParams ){
		var v = easeParams.StartValue;
		var change = easeParams.EndValue - easeParams.StartValue;
		var tCurrentContinual = easeParams.Elapsed;
		var tTotal = easeParams.Duration;	
		var ret = 0f;
		
		tCurrentContinual = UnityEngine.Mathf.Min( tCurrentContinual, tTotal );		
		var tCurrent = tCurrentContinual / tTotal;
		
		// Halfway gives 0.0625 → 6.25 for change 100.
		ret = change * tCurrent * tCurrent * tCurrent * tCurrent + v;
		return ret;
	}

	// quartic easing out - decelerating to zero velocity
	private static float EaseOutQuart( EaseParams easeParams ){
		var v = easeParams.StartValue;
		var change = easeParams.EndValue - easeParams.StartValue;
		var tCurrentContinual = easeParams.Elapsed;
		var tTotal = easeParams.Duration;	
		var ret = 0f;
		var tCurrent = 0f;

		tCurrentContinual = UnityEngine.Mathf.Min( tCurrentContinual , tTotal );		
		tCurrent = tCurrentContinual / tTotal;
		
		tCurrent--;
		// A fourth power of a negative stays positive, which is why 1 is subtracted and the
		// product negated; halfway gives (0.0625−1)·−100 = 93.75.
		ret = -change * ( tCurrent * tCurrent * tCurrent * tCurrent - 1f ) + v;

		return ret;
	}

	// quartic easing in/out - acceleration until halfway, then deceleration
	private static float EaseInOutQuart( EaseParams easeParams ){
		var v = easeParams.StartValue;
		var change = easeParams.EndValue - easeParams.StartValue;
		var tCurrentContinual = easeParams.Elapsed;
		var tTotal = easeParams.Duration;	
		var tCurrent = 0f;
		var tRet = 0f;

		tCurrentContinual = UnityEngine.Mathf.Min( tCurrentContinual, tTotal ); 
		tCurrent = tCurrentContinual / (tTotal * 0.5f );

		if ( tCurrent < 1 ){

			tRet = change * 0.5f * tCurrent * tCurrent * tCurrent * tCurrent + v;
			
		}else{

			tCurrent -= 2f;
			// At three quarters tCurrent becomes −0.5, then 0.0625−2 = −1.9375, and times −50
			// gives 96.875 for change 100.
			tRet = -(change*0.5f) * (tCurrent* tCurrent* tCurrent* tCurrent - 2f) + v;

		}
		return tRet;
	}
	
	// quintic easing in - accelerating from zero velocity
	private static float EaseInQuint( EaseParams easeParams ){
		var v = easeParams.StartValue;
		var change = easeParams.EndValue - easeParams.StartValue;
		var tCurrentContinual = easeParams.Elapsed;
		var tTotal = easeParams.Duration;	
		var ret = 0f;

		tCurrentContinual = UnityEngine.Mathf.Min( tCurrentContinual , tTotal );		
		var tCurrent = tCurrentContinual / tTotal;
		
		// Halfway gives 1/32 → 3.125 for change 100.
		ret = change * tCurrent * tCurrent * tCurrent * tCurrent * tCurrent + v;
		return ret;
	}

	// quintic easing out - decelerating to zero velocity
	private static float EaseOutQuint( EaseParams easeParams ){
		var v = easeParams.StartValue;
		var change = easeParams.EndValue - easeParams.StartValue;
		var tCurrentContinual = easeParams.Elapsed;
		var tTotal = easeParams.Duration;	
		var ret = 0f;
		var tCurrent = 0f;
		
		tCurrentContinual = UnityEngine.Mathf.Min( tCurrentContinual , tTotal );		
		tCurrent = tCurrentContinual / tTotal;
		
		tCurrent--;
		// The odd power keeps the sign, so 1 is added instead; halfway gives (−0.03125+1)·100 =
		// 96.875.
		ret = change * ( tCurrent * tCurrent * tCurrent * tCurrent * tCurrent + 1f ) + v;
		
		return ret;
	}
	
	// quintic easing in/out - acceleration until halfway, then deceleration
	private static float EaseInOutQuint( EaseParams easeParams ){
		var v = easeParams.StartValue;
		var change = easeParams.EndValue - easeParams.StartValue;
		var tCurrentContinual = easeParams.Elapsed;
		var tTotal = easeParams.Duration;	
		var tCurrent = 0f;
		var tRet = 0f;
		
		tCurrentContinual = UnityEngine.Mathf.Min( tCurrentContinual , tTotal );
		tCurrent = tCurrentContinual / ( tTotal * 0.5f );
		
		if ( tCurrent < 1 ){
			tRet = change * 0.5f * tCurrent * tCurrent * tCurrent * tCurrent * tCurrent + v;
		}else{
			tCurrent -= 2f;
			// At three quarters tCurrent becomes −0.5, giving (−0.03125+2)·50 = 98.4375 for change
			// 100.
			tRet = change * 0.5f * ( tCurrent * tCurrent * tCurrent * tCurrent * tCurrent + 2f ) + v;
		}
		
		return tRet;
	}

	// sinusoidal easing in - accelerating from zero velocity
	private static float EaseInSine( EaseParams easeParams ){
		var v = easeParams.StartValue;
		var change = easeParams.EndValue - easeParams.StartValue;
		var tCurrentContinual = easeParams.Elapsed;
		var tTotal = easeParams.Duration;
		var tRet = 0f;

		tCurrentContinual = UnityEngine.Mathf.Min( tCurrentContinual , tTotal );		
		var tCurrent = tCurrentContinual / tTotal;
		
		// 1 minus the cosine rises from 0 to 1 over a quarter turn; halfway cos(π/4) ≈ 0.7071
		// gives about 29.29 for change 100.
		tRet = -change * UnityEngine.Mathf.Cos( tCurrent * (UnityEngine.Mathf.PI/2f) ) + change + v;
		
		return tRet;
	}

	// sinusoidal easing out - decelerating to zero velocity
	private static float EaseOutSine( EaseParams easeParams ){
		var v = easeParams.StartValue;
		var change = easeParams.EndValue - easeParams.StartValue;
		var tCurrentContinual = easeParams.Elapsed;
		var tTotal = easeParams.Duration;
		var tRet = 0f;

		tCurrentContinual = UnityEngine.Mathf.Min( tCurrentContinual , tTotal );		
		var tCurrent = tCurrentContinual / tTotal;
		
		// Halfway sin(π/4) ≈ 0.7071 gives about 70.71 for change 100.
		tRet = change * UnityEngine.Mathf.Sin( tCurrent * (UnityEngine.Mathf.PI/2f) ) + v;
		
		return tRet;
	}
	
	// sinusoidal easing in/out - accelerating until halfway, then decelerating
	private static float EaseInOutSine( EaseParams easeParams ){
		var v = easeParams.StartValue;
		var change = easeParams.EndValue - easeParams.StartValue;
		var tCurrentContinual = easeParams.Elapsed;
		var tTotal = easeParams.Duration;	
		var tRet = 0f;

		tCurrentContinual = UnityEngine.Mathf.Min( tCurrentContinual , tTotal );
		var tCurrent = tCurrentContinual / tTotal;
		
		// Half a cosine turn spans the whole duration with no branch; halfway cos(π/2) is 0,
		// giving half the change, 50 for change 100.
		tRet = -(change * 0.5f) * (UnityEngine.Mathf.Cos(tCurrent * (UnityEngine.Mathf.PI/1f)) - 1f) + v;
		
		return tRet;
	}

	// exponential easing in - accelerating from zero velocity
	private static float EaseInExpo( EaseParams easeParams ){
		var v = easeParams.StartValue;
		var change = easeParams.EndValue - easeParams.StartValue;
		var tCurrentContinual = easeParams.Elapsed;
		var tTotal = easeParams.Duration;
		var tRet = 0f;

		tCurrentContinual = UnityEngine.Mathf.Min( tCurrentContinual , tTotal );		
		var tCurrent = tCurrentContinual / tTotal;

		// At the start this gives change/1024 above StartValue (about 0.098 for change 100), not
		// StartValue itself; at the end 2⁰ = 1 gives EndValue, and halfway gives 1/32 → 3.125.
		tRet = change * UnityEngine.Mathf.Pow( 2f, 10f * ( tCurrent - 1f ) ) + v;
		
		return tRet;
	}

	// exponential easing out - decelerating to zero velocity
	private static float EaseOutExpo( EaseParams easeParams ){
		var v = easeParams.StartValue;
		var change = easeParams.EndValue - easeParams.StartValue;
		var tCurrentContinual = easeParams.Elapsed;
		var tTotal = easeParams.Duration;	
		var tRet = 0f;

		tCurrentContinual = UnityEngine.Mathf.Min( tCurrentContinual , tTotal );		
		var tCurrent = tCurrentContinual / tTotal;

		// At the end the result stops short of EndValue by change/1024, about 99.90 for change
		// 100; halfway gives 96.875.
		tRet = change * ( -UnityEngine.Mathf.Pow( 2, -10f * tCurrent ) + 1f ) + v;

		return tRet;
	}

	// exponential easing in/out - acceleration until halfway, then deceleration
	private static float EaseInOutExpo( EaseParams easeParams ){
		var v = easeParams.StartValue;
		var change = easeParams.EndValue - easeParams.StartValue;
		var tCurrentContinual = easeParams.Elapsed;
		var tTotal = easeParams.Duration;	
		var tCurrent = 0f;
		var tRet = 0f;

		tCurrentContinual = UnityEngine.Mathf.Min( tCurrentContinual , tTotal );		
		tCurrent = tCurrentContinual / (tTotal * 0.5f );
		
		if ( tCurrent < 1f ){
			// In the first half tCurrent is below 1, and at the midpoint 2⁰ = 1 gives exactly half
			// the change.
			tRet = change * 0.5f * UnityEngine.Mathf.Pow( 2, 10f * (tCurrent-1f) ) + v;
		}else{
			tCurrent -= 1f;
			// The second half maps tCurrent into 0..1; at Elapsed equal to Duration it gives
			// (2−1/1024)·50 ≈ 99.95 for change 100.
			tRet = change * 0.5f * ( -UnityEngine.Mathf.Pow( 2, -10 * tCurrent ) + 2 ) + v;
		}

		return tRet;
	}
	
	// circular easing in - accelerating from zero velocity
	private static float EaseInCirc( EaseParams easeParams ){
		var v = easeParams.StartValue;
		var change = easeParams.EndValue - easeParams.StartValue;
		var tCurrentContinual = easeParams.Elapsed;
		var tTotal = easeParams.Duration;
		var tRet = 0f;

		tCurrentContinual = UnityEngine.Mathf.Min( tCurrentContinual , tTotal );		
		var tCurrent = tCurrentContinual / tTotal;
		
		// A quarter-circle arc; halfway sqrt(0.75) ≈ 0.866 gives about 13.4 for change 100.
		tRet = -change * ( UnityEngine.Mathf.Sqrt( 1f - tCurrent * tCurrent ) - 1f ) + v;
		
		return tRet;
	}

	// circular easing out - decelerating to zero velocity
	private static float EaseOutCirc( EaseParams easeParams ){
		var v = easeParams.StartValue;
		var change = easeParams.EndValue - easeParams.StartValue;
		var tCurrentContinual = easeParams.Elapsed;
		var tTotal = easeParams.Duration;	
		var tRet = 0f;

		tCurrentContinual = UnityEngine.Mathf.Min( tCurrentContinual , tTotal );		
		var tCurrent = tCurrentContinual / tTotal;
		
		tCurrent--;
		// With tCurrent shifted into −1..0 the arc rises to 1; halfway gives about 86.6 for change
		// 100.
		tRet = change * UnityEngine.Mathf.Sqrt( 1f - tCurrent * tCurrent ) + v;
		
		return tRet;
	}

	// circular easing in/out - acceleration until halfway, then deceleration
	private static float EaseInOutCirc( EaseParams easeParams ){
		var v = easeParams.StartValue;
		var change = easeParams.EndValue - easeParams.StartValue;
		var tCurrentContinual = easeParams.Elapsed;
		var tTotal = easeParams.Duration;
		var tCurrent = 0f;
		var tRet = 0f;

		tCurrentContinual = UnityEngine.Mathf.Min( tCurrentContinual , tTotal );
		tCurrent = tCurrentContinual / ( tTotal*0.5f );
		
		if ( tCurrent < 1f ){
			tRet = -(change * 0.5f) * ( UnityEngine.Mathf.Sqrt( 1f - tCurrent * tCurrent ) - 1f ) + v;
		}else{
			tCurrent -= 2f;
			// The second half shifts tCurrent from 1..2 to −1..0 and adds the rising arc to the
			// half already covered, so both halves give change/2 at the midpoint.
			tRet = change * 0.5f * ( UnityEngine.Mathf.Sqrt( 1f - tCurrent * tCurrent ) + 1f ) + v;
		}
		
		return tRet;
	}

	// overshooting cubic easing: back - function backInQUART overshooting cubically and finally
	private static float EaseInBack( EaseParams easeParams ){
		var v = easeParams.StartValue;
		var change = easeParams.EndValue - easeParams.StartValue;
		var tCurrentContinual = easeParams.Elapsed;
		var tTotal = easeParams.Duration;	
		var s = easeParams.Overshoot;
		var tRet = 0f;

		tCurrentContinual = UnityEngine.Mathf.Min( tCurrentContinual , tTotal );		
		var tCurrent = tCurrentContinual / tTotal;
		
		// (s+1)t−s is negative while t is below s/(s+1), so the value first dips below the start;
		// with s 1.70158 and t 0.2: 0.04·(0.5403−1.7016) ≈ −0.0465, about −4.6 for change 100.
		tRet = change * tCurrent * tCurrent * ( ( s + 1 ) * tCurrent - s ) + v;
		
		return tRet;
	}

	// overshooting cubic easing: back - function easeOutBack overshooting quartic easing and finally cubically easing out 
	// - decelerating to zero velocity
	private static float EaseOutBack( EaseParams easeParams ){
		var v = easeParams.StartValue;
		var change = easeParams.EndValue - easeParams.StartValue;
		var tCurrentContinual = easeParams.Elapsed;
		var tTotal = easeParams.Duration;
		var tCurrent = 0f;
		var tRet = 0f;
		var s = easeParams.Overshoot;
		
		tCurrentContinual = UnityEngine.Mathf.Min( tCurrentContinual, tTotal );		
		tCurrent = tCurrentContinual / tTotal;
		
		tCurrent--;
		// At t 0.8 (shifted to −0.2) with s 1.70158: 0.04·1.1613+1 ≈ 1.0465, so change 100
		// overshoots to about 104.6 before settling at 100.
		tRet = change * ( tCurrent * tCurrent * ( ( s + 1f ) * tCurrent + s ) + 1f ) + v;

		return tRet;
	}

	// overshooting cubic easing: back - function BackEaseInOut - overshooting cubic easing: 
	// forward/backward/forward
	private static float EaseInOutBack( EaseParams easeParams ){
		var v = easeParams.StartValue;
		var change = easeParams.EndValue - v;
		var tCurrentContinual = easeParams.Elapsed;
		var tTotal = easeParams.Duration;	
		var s = easeParams.Overshoot;
		var tCurrent = 0f;
		var tRet = 0f;

		tCurrentContinual = UnityEngine.Mathf.Min( tCurrentContinual , tTotal );
		tCurrent = tCurrentContinual / ( tTotal * 0.5f );
		// The enlarged overshoot, e.g. 1.70158 → about 2.5949, lives only in the local s and is
		// not written back to easeParams.
		s *= InOutOvershootMod;
		
		if ( tCurrent < 1f ) {
			tRet = change * 0.5f * ( tCurrent * tCurrent * ( ( s + 1 ) * tCurrent - s ) ) + v;
		} else {
			tCurrent -= 2f;
			// The second half shifts tCurrent to −1..0 and adds 2, so both halves give change/2 at
			// the midpoint: the first gives 1·((s+1)−s) = 1, and the second gives −(s+1)+s+2 = 1.
			tRet = change * 0.5f * ( tCurrent * tCurrent * ( ( s + 1f ) * tCurrent + s ) + 2f ) + v;
		}

		return tRet;
	}

	
	// exponentially decaying sine wave - tweens from start value to end value but goes past end and start as it decays onto the end value
	private static float EaseInElastic( EaseParams easeParams ){
		var v = easeParams.StartValue;
		var t = easeParams.EndValue;
		var c = t - v;
		var tCurrentContinual = easeParams.Elapsed;
		var tTotal = easeParams.Duration;
		var tCurrent = 0f;
		var tSi = DefaultOvershoot;
		// The period is 0.3 of the duration in time units; the phase offset pe/4 puts the sine at
		// −1 as the end is approached.
		var pe = tTotal * 0.3f;
		var a = c;
		var tRet = 0f;

		tCurrentContinual = UnityEngine.Mathf.Min( tCurrentContinual , tTotal );		
		tCurrent = tCurrentContinual / tTotal;
		
		// Endpoints are returned exactly: Elapsed 0 gives StartValue, and once Elapsed is capped
		// at Duration a fraction of 1 gives EndValue.
		if( tCurrentContinual == 0f ) {
			tRet = v;
		} else if( tCurrent == 1f ) {
			tRet = t;
		} else {
			tSi = pe/4f;
			tCurrent -= 1f;
			// tCurrent is shifted into −1..0, so 2^(10·tCurrent) grows toward 1; as tCurrent nears
			// 0 the sine argument tends to −π/2, and the value tends to a+v, which meets the exact
			// end branch. E.g. duration 1 gives pe 0.3 and an offset of 0.075.
			tRet = -(a * UnityEngine.Mathf.Pow( 2f, 10f * tCurrent )) * UnityEngine.Mathf.Sin( ( tCurrent * tTotal - tSi ) * ( 2 * UnityEngine.Mathf.PI )/pe ) + v;
		}
		
		return tRet;
	}
	// exponentially decaying sine wave - tweens from start value to end value but goes past end as it decays onto the end value
	private static float EaseOutElastic( EaseParams easeParams ){
		var v = easeParams.StartValue;
		var t = easeParams.EndValue;
		var c = t - v;
		var tTotal = easeParams.Duration;
		var tCurrentContinual = easeParams.Elapsed;
		var tCurrent = 0f;
		var si = easeParams.Overshoot;
		var pe = tTotal * 0.3f;
		var a = c;
		var tRet = 0f;

		tCurrentContinual = UnityEngine.Mathf.Min( tCurrentContinual , tTotal );		
		tCurrent = tCurrentContinual / tTotal;
		
		if( tCurrentContinual == 0f ) {
			tRet = v;
		} else if( tCurrent== 1f ) {
			tRet = t;
		} else {
			si = pe / 4f;
			// The amplitude decays as 2^(−10t); near t 0 the sine is −1, so the value is −c+c+v =
			// v, matching the start branch, and afterwards it oscillates around EndValue with
			// shrinking swings.
			tRet = a * UnityEngine.Mathf.Pow( 2f, -10f * tCurrent ) * UnityEngine.Mathf.Sin( ( tCurrent * tTotal - si ) * ( 2f * UnityEngine.Mathf.PI )/pe ) + c + v;
		}
		return tRet;
	}
	
	// exponentially decaying sine wave - tweens from start value to end value but goes past both end and start as it decays onto the end value
	private static float EaseInOutElastic( EaseParams easeParams ){
		var v = easeParams.StartValue;
		var t = easeParams.EndValue;
		var c = t - v;
		var tCurrentContinual = easeParams.Elapsed;
		var d = easeParams.Duration;
		var tCurrent = 0f;
		var si = easeParams.Overshoot;
		// The period is 0.45 of the duration, 1.5 times the one-sided curves; tCurrent below runs
		// 0..2 in half-durations, so exactly 2 means Elapsed reached Duration.
		var pe = d * ( 0.3f * 1.5f );
		var a = c;
		var tRet = 0f;

		tCurrentContinual = UnityEngine.Mathf.Min( tCurrentContinual , d );		
		tCurrent = tCurrentContinual / ( d * 0.5f );
		si = pe/4f;

		if( tCurrentContinual == 0f ) {
			tRet = v;
		} else if( tCurrent == 2f ) {
			tRet = t;
		} else if (tCurrent < 1f) {
			tCurrent -= 1f;
			// In the first half tCurrent is shifted into −1..0 and the swing is halved; near the
			// midpoint the sine is −1, giving v + c/2.
			tRet = - 0.5f*( a * UnityEngine.Mathf.Pow( 2f, 10f * tCurrent ) * UnityEngine.Mathf.Sin( ( tCurrent * d - si ) * ( 2f *UnityEngine.Mathf.PI ) / pe ) ) + v;
		} else {
			tCurrent-=1;
			// In the second half tCurrent is shifted into 0..1 and the swing decays; at the
			// midpoint this gives −c/2+c+v = v + c/2, so the halves meet.
			tRet = a * UnityEngine.Mathf.Pow( 2f, -10f * tCurrent) * UnityEngine.Mathf.Sin( (tCurrent * d- si ) * (2f * UnityEngine.Mathf.PI )/pe ) * 0.5f + c + v;
		}
		return tRet;
	}

	// exponentially accelerating bounce
	private static float EaseInBounce( EaseParams easeParams ){
		var v = easeParams.StartValue;
		var t = easeParams.EndValue;
		var change = t - v;
		var tCurrentContinual = easeParams.Elapsed;
		var tTotal = easeParams.Duration;
		EaseParams newEaseParams = new EaseParams();
		newEaseParams.StartValue = 0.0f;
		newEaseParams.EndValue = change;
		// Mirrors EaseOutBounce in time by running it over the remaining time, from start 0 to end
		// change, and subtracting the result from the change. Elapsed 0 gives change − change + v
		// = v; at halfway with change 100, 100 − 76.5625 = 23.4375.
		newEaseParams.Elapsed = tTotal - tCurrentContinual;
		newEaseParams.Duration = tTotal;
		var tRet = change - EaseOutBounce(newEaseParams) + v;
		return tRet;
	}
	
	// exponentially decelerating bounce
	private static float EaseOutBounce( EaseParams easeParams ){
		var v = easeParams.StartValue;
		var change = easeParams.EndValue - easeParams.StartValue;
		var tCurrentContinual = easeParams.Elapsed;
		var tTotal = easeParams.Duration;
		var tCurrent = 0f;
		var tRet = 0f;

		tCurrentContinual = UnityEngine.Mathf.Min( tCurrentContinual , tTotal );		
		tCurrent = tCurrentContinual / tTotal;
		
		// Four parabolic arcs, each scaled by 7.5625 = 2.75², so the shaped value is exactly 1 at
		// 1/2.75, 2/2.75, 2.5/2.75 and 1, where the curve touches EndValue; between touches it
		// drops back by 0.25, 0.0625 and 0.015625 of the change.
		if ( tCurrent < ( 1f/2.75f ) ){
			tRet = change * ( 7.5625f * tCurrent * tCurrent ) + v;
		}else if ( tCurrent < ( 2f/2.75f ) ){
			// E.g. halfway: 0.5 − 1.5/2.75 = −0.125/2.75, which squared and times 7.5625 is
			// 0.015625, plus 0.75 gives 76.5625 for change 100.
			tCurrent -= (1.5f/2.75f);
			tRet = change * ( 7.5625f * tCurrent * tCurrent + 0.75f ) + v;
		}else if (tCurrent < ( 2.5f/2.75f ) ){
			tCurrent -= (2.25f/2.75f);
			tRet = change * ( 7.5625f * tCurrent * tCurrent + 0.9375f ) + v;
		}else{
			tCurrent -= (2.625f/2.75f);
			tRet = change * ( 7.5625f * tCurrent * tCurrent + 0.984375f ) + v;
		}

		return tRet;
	}
	// exponentially accelerating and decelerating bounce
	private static float EaseInOutBounce( EaseParams easeParams ){
		var v = easeParams.StartValue;
		var t = easeParams.EndValue;
		var change = t - v;
		var tCurrentContinual = easeParams.Elapsed;
		var tTotal = easeParams.Duration;	
		var tRet = 0f;

		tCurrentContinual = UnityEngine.Mathf.Min( tCurrentContinual , tTotal );
		// The first half plays EaseInBounce at double speed over the same duration and halves it;
		// the second plays EaseOutBounce from Elapsed·2 − Duration and adds half the change. E.g.
		// duration 2, elapsed 0.5: EaseInBounce at 1 of 2 gives 23.4375, halved to 11.71875 for
		// change 100.
		if ( tCurrentContinual < tTotal * 0.5f ){
			EaseParams newEaseParams = new EaseParams();
			newEaseParams.StartValue = 0.0f;
			newEaseParams.EndValue = change;
			newEaseParams.Elapsed = tCurrentContinual * 2f;
			newEaseParams.Duration = tTotal;
			tRet = EaseInBounce(newEaseParams) * 0.5f + v;
		}else{
			EaseParams newEaseParams = new EaseParams();
			newEaseParams.StartValue = 0.0f;
			newEaseParams.EndValue = change;
			newEaseParams.Elapsed = tCurrentContinual * 2f - tTotal;
			newEaseParams.Duration = tTotal;
			tRet = EaseOutBounce(newEaseParams) * 0.5f + change * 0.5f + v;
		}
		
		return tRet;
	}
	
	/// <summary>
	/// Signature every curve matches; all read start, end, elapsed time and duration from
	/// EaseParams, and the back curves also use Overshoot.
	/// </summary>
	public delegate float Function( EaseParams easeParams );
	/// <summary>
	/// Members count up from 0 in this order, and Ease maps each one to the curve method of the
	/// same name, so a new member needs a matching case there.
	/// </summary>
	public enum EaseType{ Linear = 0,
	EaseInQuad,
	EaseOutQuad,
	EaseInOutQuad,
	EaseInCubic,
	EaseOutCubic,
	EaseInOutCubic,
	EaseInQuart,
	EaseOutQuart,
	EaseInOutQuart,
	EaseInQuint,
	EaseOutQuint,
	EaseInOutQuint,
	EaseInSine,
	EaseOutSine,
	EaseInOutSine,
	EaseInExpo,
	EaseOutExpo,
	EaseInOutExpo,
	EaseInCirc,
	EaseOutCirc,
	EaseInOutCirc,
	EaseInBack,
	EaseOutBack,
	EaseInOutBack,
	EaseInElastic,
	EaseOutElastic,
	EaseInOutElastic,
	EaseInBounce,
	EaseOutBounce,
	EaseInOutBounce }
}
