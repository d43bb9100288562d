-- StrokePleb: the everyday customer's taste. Each criterion is a condition over the painting's score that,
-- when it holds, makes the customer dislike the painting and say one of its lines.
function initialize()
  addCriteria("score.originality < 0.2", { "这幅画我以前见过。", "这不是旁边那幅的复制品吗？" })
  addCriteria("score.colorComplexity < 0.02", { "有点单调，不是吗？", "它需要一些色彩。" })
end

bidDialogue = { "我喜欢！你愿意接受我的出价吗？", "挂在我家走廊里一定很气派。" }

function onEvaluatePainting(score, res)
  return res
end
