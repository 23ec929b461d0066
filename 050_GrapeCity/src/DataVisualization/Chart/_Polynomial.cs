/*
 * Models a polynomial whose coefficient list is indexed by power and evaluates it at x. It also
 * builds the X matrix, with one row per power, and the single-row Y matrix for a least-squares
 * fit; the fitted result is stored through setCoefficients. When an intercept is fixed, the
 * constant row is left out of X, Y values are shifted down by the intercept, and setCoefficients
 * restores it as the constant term. The scale and translate methods rewrite the coefficients in
 * place.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart{public class _Polynomial:IEquation,IFunction{private List<double> coefficients;private double? orderValue;private double? interceptValue;public double? order{get{return orderValue;}
// Rejects null, zero and negative orders, keeping the previous value.
set{if((value>0)&&Functions.TypeOf(value)=="number")orderValue=value;}
}
public double? intercept{get{return interceptValue;}
set{if((Functions.TypeOf(value)=="number"))interceptValue=value;}
}
public _Polynomial(double? order=default(double?),double? intercept=default(double?)){coefficients=new List<double>();this.order=order;this.intercept=intercept;}
public string type(){return"Ploynomial";}
/// <summary>
/// Sums c0 plus c_i·x^i; coefficients [1,2,3] at x=2 give 1+4+12=17. A missing or NaN x, or an
/// empty coefficient list, yields null.
/// </summary>
public double? y(double? x){if((Functions.TypeOf(x)!="number")||Functions.isNaN(x))return default(double?);if(coefficients.Count==0)return default(double?);double sum=coefficients.get(0);var power=1;while(power<coefficients.Count){sum+=coefficients.get(power)*Math.pow(x.Value,power);++power;}
return sum;}
/// <summary>
/// With a fixed intercept, the intercept is prepended to the caller's own list before the copy is
/// stored.
/// </summary>
public bool setCoefficients(List<double> coef){if(coef==null)return false;if(this.intercept!=default(double?)){coef.unshift(new double[]{(double)this.intercept.Value});}
if(coef.Count<=0)return false;this.coefficients=coef.slice();return true;}
/// <summary>
/// Caps order at point count minus one, with at least power 1. For xs [1,2,3], order 2 and no
/// intercept, the rows are [1,1,1], [1,2,3], [1,4,9].
/// </summary>
public List<List<double>> matrixX(List<double?> xs){var rows=new List<List<double>>();this.order=Math.min(new double?[]{(double)(xs.Count-1),this.order});var maxPower=this.order;if(maxPower==null||maxPower<1)maxPower=1;if(this.intercept==null){rows.push(xs.map((double? point)=>1d));}
rows.push(xs.map((double? point)=>point??0));for(int power=2;power<=maxPower;power++){var row=new List<double>();foreach(double? xValue in xs){row.push(Math.pow(xValue,power));}
rows.push(row);}
return rows;}
/// <summary>
/// Null y values become 0.
/// </summary>
public List<List<double>> matrixY(List<double?> ys){if((this.intercept!=default(double?)))return new List<List<double>>(){ys.map((double? yValue)=>shiftByIntercept(yValue))};
return new List<List<double>>(){ys.map((double? yValue)=>yValue??0)};
}
/// <summary>
/// Multiplying each c_p by sx^p gives the polynomial of sx·x.
/// </summary>
public void scaleX(double sx){var count=coefficients.Count;for(int power=0;power<count;power++){coefficients.set(power,coefficients.get(power)*Math.pow(sx,power));}
}
/// <summary>
/// Expands each c_d·(x+dx)^d into lower powers. Ascending degree leaves c_d unchanged until it is
/// used, so x^2 ([0,0,1]) with dx 1 becomes [1,2,1].
/// </summary>
public void translateX(double dx){var count=coefficients.Count;for(int degree=1;degree<count;degree++){for(int power=0;power<degree;power++){coefficients.set(power,coefficients.get(power)+binomial(degree,power)*Math.pow(dx,degree-power)*coefficients.get(degree));}
}
}
public void scaleY(double sy){var count=coefficients.Count;for(int power=0;power<count;power++){coefficients.set(power,coefficients.get(power)*sy);}
}
public void translateY(double dy){coefficients.set(0,coefficients.get(0)+dy);}
private double binomial(double n,double k){return factorial(n)/(factorial(k)*factorial(n-k));}
/// <summary>
/// Carries the running product, returning it once n is 1 or less.
/// </summary>
private double factorial(double n,double product=1){if(n<=1){return product;}
product*=n;return factorial(n-1,product);}
public _Polynomial clone(){var copy=new _Polynomial(order,intercept);copy.coefficients=this.coefficients.slice();return copy;}
/// <summary>
/// Appends terms from the highest power down; a zero constant is omitted.
/// </summary>
public Expression expression(){var result=Expression._fx();var current=result.append(Expression._eq());var count=this.coefficients.Count;if(count>1){current=current.append(Expression._multiplyNum(coefficients.get(count-1),Math.a(count,4),true)).join(Expression._var("x")).raise(Expression._multiplyNum(count-1,0,true));}
var power=count-2;while(power>0){current=current.append(Expression._addNum(coefficients.get(power),Math.a(power+1,4),true)).join(Expression._var("x").raise(Expression._multiplyNum(power,0,true)));--power;}
if(coefficients.get(0)!=0){current.append(Expression._addNum(coefficients.get(0),1,false));}
return result;}
/// <summary>
/// Only called when an intercept is set.
/// </summary>
private double shiftByIntercept(double? value){var shifted=value.HasValue?value.Value:0;return shifted-intercept.Value;}
}
}
