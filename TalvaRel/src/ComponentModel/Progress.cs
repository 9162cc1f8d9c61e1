/*
 * Computes progress percentages, either as a plain fraction of steps or as a sub-step position
 * mapped into the band between one overall step and the next. The int and long overloads convert
 * their arguments and funnel into the two decimal overloads, which hold all the arithmetic. The
 * four-argument long overload derives the band's lower and upper bounds before delegating.
 */
using System;


namespace TalvaRel.ComponentModel
{
    public static class Progress
    {
        public static decimal Calculate(int currentStep, int totalSteps)
        {
            return Calculate(Convert.ToDecimal(currentStep), Convert.ToDecimal(totalSteps));
        }


        public static decimal Calculate(long currentStep, long totalSteps)
        {
            return Calculate(Convert.ToDecimal(currentStep), Convert.ToDecimal(totalSteps));
        }


        /// <summary>
        /// Returns 0 instead of dividing when totalSteps is zero; otherwise 3 of 4 gives 75, with
        /// no rounding, so 1 of 3 gives 33.33…
        /// </summary>
        public static decimal Calculate(decimal currentStep, decimal totalSteps)
        {
            if (totalSteps != 0m)
            {
                return (currentStep / totalSteps) * 100m;
            }


            return 0m;
        }


        public static decimal Calculate(int overallCurrentStep, int overallTotalSteps, int currentStep, int totalSteps)
        {
            return Calculate(Convert.ToInt64(overallCurrentStep), Convert.ToInt64(overallTotalSteps), Convert.ToInt64(currentStep), Convert.ToInt64(totalSteps));
        }


        public static decimal Calculate(int overallCurrentStep, int overallTotalSteps, long currentStep, long totalSteps)
        {
            return Calculate(Convert.ToInt64(overallCurrentStep), Convert.ToInt64(overallTotalSteps), currentStep, totalSteps);
        }


        public static decimal Calculate(long overallCurrentStep, long overallTotalSteps, long currentStep, long totalSteps)
        {
            decimal overallCurrentStepPercentage = Calculate(overallCurrentStep, overallTotalSteps);
            // Clamping at overallTotalSteps makes the band empty on the last step: 4 of 4 gives a
            // band of 100 to 100, so the result stays 100.
            decimal overallNextStepPercentage = Calculate(Math.Min(overallCurrentStep + 1, overallTotalSteps), overallTotalSteps);
            return Calculate(overallCurrentStepPercentage, overallNextStepPercentage, currentStep, totalSteps);
        }


        /// <summary>
        /// currentPercentage is treated as a step out of 100 within the band.
        /// </summary>
        public static decimal Calculate(decimal overallCurrentStepPercentage, decimal overallNextStepPercentage, decimal currentPercentage)
        {
            return Calculate(overallCurrentStepPercentage, overallNextStepPercentage, currentPercentage, 100m);
        }


        public static decimal Calculate(decimal overallCurrentStepPercentage, decimal overallNextStepPercentage, int currentStep, int totalSteps)
        {
            return Calculate(overallCurrentStepPercentage, overallNextStepPercentage, Convert.ToDecimal(currentStep), Convert.ToDecimal(totalSteps));
        }


        public static decimal Calculate(decimal overallCurrentStepPercentage, decimal overallNextStepPercentage, long currentStep, long totalSteps)
        {
            return Calculate(overallCurrentStepPercentage, overallNextStepPercentage, Convert.ToDecimal(currentStep), Convert.ToDecimal(totalSteps));
        }


        public static decimal Calculate(decimal overallCurrentStepPercentage, decimal overallNextStepPercentage, decimal currentStep, decimal totalSteps)
        {
            decimal totalPercentage = overallNextStepPercentage - overallCurrentStepPercentage;
            decimal currentStepPercentage = totalSteps == 0m ? 0m : (totalPercentage / totalSteps);
            // Only the sub-step share is rounded, using Math.Round's default round-half-to-even
            // rule: band 50 to 75, step 1 of 2 gives 12.5, which rounds to 12, so the result is
            // 62.
            return overallCurrentStepPercentage + Math.Round(currentStepPercentage * currentStep);
        }
    }
}
