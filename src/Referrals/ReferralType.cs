/*
 * Who a referral or a category concerns: Student, Staff or Agent.
 */
namespace Zaltavan.School.Referrals;

public enum ReferralType
{
    Student,
    Staff,
    Agent
}
