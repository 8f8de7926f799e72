/*
 * Finds, by bisection, the side force that makes a simulated stone stop at the destination's x.
 */
using UnityEngine;


public class SpinForceCalculator {




    public class ForceErrPair {
        public float force;
        public float err;
        public ForceErrPair(float force, float err) {
            this.force = force;
            this.err = err;
        }
    }

    public static float CalcSideForce(CStonePhysicsBase stone, Vector3 destination, Vector3 throwPosition, float acceptErr, int maxIter) {
        ForceErrPair left = new ForceErrPair(-99f, -99f);
        ForceErrPair right = new ForceErrPair(99f, 99f);
        ForceErrPair best = new ForceErrPair(99f, 99f);

        int i = 0;
        // Searches between -99 and 99 and assumes final x grows with force: a negative error means
        // the stone stopped left of the target, so the lower bound rises. The search stops after
        // maxIter tries or once the best error is within acceptErr and returns the best force
        // seen; with maxIter 0 it returns 99.
        while(i < maxIter && Mathf.Abs(best.err) > acceptErr) {
            i++;
            float force = (right.force + left.force) / 2f;
            Vector3 finalPos = stone.FinalPos(throwPosition, force, 100);
            float err = finalPos.x - destination.x;
            if(Mathf.Abs(err) < Mathf.Abs(best.err)) {
                best.err = err;
                best.force = force;
            }
            if(err < 0) {
                left.err = err;
                left.force = force;
            }
            else {
                right.err = err;
                right.force = force;
            }
        }
        return best.force;
    }
}
